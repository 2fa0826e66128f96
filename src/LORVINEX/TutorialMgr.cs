/*
 * Runs one tutorial at a time as a chain of TutorialStep objects. Holders are registered first,
 * and StartTutorial then looks a step up by name among them. Update polls the active step, Advance
 * follows each step's next link until the chain runs out, and Stop ends the chain early. Every
 * switch calls Exit on the old step before Enter on the new one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LORVINEX
{
    public class TutorialMgr
    {
        /// <summary>
        /// The single active step; null means no tutorial is running.
        /// </summary>
        TutorialStep currStep;

        public string currentTutorialName = String.Empty;

        private List<GameObject> tutorialObjects = new List<GameObject>();

        public void StartTutorial(string name)
        {
            Util.Log("TutorialMgr::StartTutorial " + name);

            currentTutorialName = name;
            
            TutorialStep next = null;

            // The loop keeps the last step it assigned. A holder named after the tutorial first
            // offers its first child that carries a TutorialStep. If Util.Find then returns an
            // object on that holder, that object's TutorialStep, possibly none, is assigned, and
            // only a non-null one ends the search.
            foreach (GameObject potContainer in tutorialObjects)
            {
                if (potContainer == null)
                    continue;
                
                if ( potContainer.name == name )
                {
                    foreach (Transform child in potContainer.transform )
                    {
                        next = child.GetComponent<TutorialStep>();
                        
                        if ( next != null ) 
                            break;
                    }
                }
                
                GameObject potTutorial = Util.Find(potContainer, name);
                
                if ( potTutorial != null )
                {                
                    next = potTutorial.GetComponent<TutorialStep>();
                    
                    if ( next != null )
                        break;
                }
            }

            // When nothing matches, the running step is left untouched, although
            // currentTutorialName already holds the new name.
            if ( next == null )
                return;

            if ( currStep != null )
                currStep.Exit();

            currStep = next;
            currStep.Enter();
        }

        public void RegisterTutorialHolder(GameObject go)
        {
            if ( go == null )
                return;

            tutorialObjects.Add(go);
        }

        /// <summary>
        /// Only polls, so a finished step is noticed on the next call here, not at the moment it
        /// finishes.
        /// </summary>
        public void Update()
        {
            if ( currStep == null )
                return;

            if ( currStep.IsDone() )
                Advance();
        }

        public bool ShouldPauseGame()
        {
            if ( currStep == null )
                return false;

            if ( currStep.info == null )
                return false;

            return currStep.info.pauseGame;
        }

        public bool IsActive()
        {
            return currStep != null;
        }

        public string GetOnlyActiveUIWidgets()
        {
            if ( currStep != null && currStep.info != null )
                return currStep.info.onlyActiveUIWidgets;

            return String.Empty;
        }

        /// <summary>
        /// Exits the current step, then enters its next step; a null next ends the tutorial and
        /// IsActive turns false.
        /// </summary>
        public void Advance()
        {
            if ( currStep == null )
                return;

            currStep.Exit();

            TutorialStep next = currStep.next;


            if ( next != null )
            {
                next.Enter();

                currStep = next;
            }
            else
            {
                currStep = null;
            }
        }

        public void Stop()
        {
            Util.Log("TutorialMgr::Stop");
            if ( currStep == null )
                return;

            currStep.Exit();

            currStep = null;

            // The name is cleared only when a step was active; with none, the early return leaves
            // it as it was.
            currentTutorialName = string.Empty;
        }
    }
}
