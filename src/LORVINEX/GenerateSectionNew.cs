/*
 * Streams level sections ahead of the player along one runner plane. SetDataObject gathers the
 * section-data processors for that plane, and StartGenerate places the spawn cursor, resets
 * section usage and starts the queue coroutine. Update then picks one section per tick from the
 * current part until the cursor nextPos.x is far enough past the camera's right edge. Picking a
 * section only queues a GenSectionParam and moves the cursor on; ProcessGenQueueCR later clones
 * each queued source under this object over several frames and thins out its coins or power-ups.
 * Start calls Init, which clears procSectionsSet, so data set before Init runs is lost.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
    // Determines which sections to instantiate. Dequeues each section (using a coroutine) from queue to allow other scripts to initialize.
    // Only one instance can be allowed to run at any one time to avoid any race conditions.
    public class GenerateSectionNew : ALTBehaviour
    {
        public GameObject enemySpawn;
        /// <summary>
        /// Only data processors and DataSection components whose plane equals this one are used.
        /// </summary>
        public RunnerPlane runnerPlane;

        /// <summary>
        /// Gap between the player's x and the first section's left edge, applied by StartGenerate.
        /// </summary>
        public float startSpace = 20.0f;
        /// <summary>
        /// When false and the processor list wraps around, index 0 is skipped on later passes, but
        /// only if there is more than one processor.
        /// </summary>
        bool repeatFirst = true;
        /// <summary>
        /// Margin past the camera's right edge; the cursor must pass it before generation pauses.
        /// </summary>
        public float lookAhead = 30.0f;

        /// <summary>
        /// World x where the next section's left edge goes. It is advanced by spacing and collider
        /// width as soon as a section is picked, before the clone exists.
        /// </summary>
        Vector3 nextPos;
        /// <summary>
        /// Player position saved in OnDisable; RefreshAllSections uses it to age section usage by
        /// the distance travelled since.
        /// </summary>
        Vector3 disabledPos;

        string currTheme = string.Empty;
        DataProcSections currProcSections;
        /// <summary>
        /// Makes CheckNextPosTooFar post RunGenerateFinished only once between Init calls.
        /// </summary>
        bool notifiedGenerated = false;

        /// <summary>
        /// Gates destroying the coin groups that ProcessCoinGroup does not keep; Init sets it to
        /// false.
        /// </summary>
        bool isPlayMode = false;
        bool generateActive = false;
        /// <summary>
        /// Farthest x of the last power-up group that was kept; 0 means none has been kept yet.
        /// </summary>
        float lastPowerUpX = 0;

        // Camera used by user is limited to main camerain case of multiple cameras
        float cameraOrthSize = 0;
        /// <summary>
        /// Half of the main camera's visible world width, derived from its orthographic size and
        /// the screen aspect.
        /// </summary>
        float cameraHalfWidth = 0;

        /// <summary>
        /// Index into procSectionsSet; the next three track the part, the obstacle within a
        /// sequential part, and the length already generated in a random or auto part.
        /// </summary>
        int currProcSectionsIdx = 0;
        int currPartIdx = 0;
        int currSubPartIdx = 0;
        /// <summary>
        /// Held as an int; each step adds the truncated cursor advance.
        /// </summary>
        int currTotalLength = 0;

        /// <summary>
        /// Last obstacleSet index spawned. Random parts reject an immediate repeat of it, and -1
        /// after a part change means nothing to avoid.
        /// </summary>
        int prevSubPartIdx = 0;

        /// <summary>
        /// Update only works while this reports ready. It is reset when the cursor is far enough
        /// ahead, so the next check waits again, and Init forces it ready.
        /// </summary>
        Counter delay = new Counter(0.5f);

        /// <summary>
        /// Objects named by the current part, found under the game state's base object; rebuilt
        /// whenever the part changes.
        /// </summary>
        List<GameObject> obstacleSet = new List<GameObject>();
        /// <summary>
        /// Filtered processors in holder order; the run walks them by index and wraps at the end.
        /// </summary>
        List<DataProcSections> procSectionsSet = new List<DataProcSections>();
        /// <summary>
        /// Every DataSection object on this plane under the base object; this is the candidate pool
        /// for auto parts.
        /// </summary>
        List<GameObject> allSections = new List<GameObject>();

        RunnerController player;
        /// <summary>
        /// Kept so that obstacleSet is rebuilt only once per part, not on every call.
        /// </summary>
        InfoProcPart prevPart = null;

        /// <summary>
        /// A pending instantiation. posX is the cursor after spacing but before the section's own
        /// width is added, so it marks the section's left edge.
        /// </summary>
        class GenSectionParam
        {
            public GameObject source;
            public bool auto;
            public float diffMin;
            public float diffMax;
            public float posX;
        }
        /// <summary>
        /// FIFO between GenerateNewObstacle, which fills it from Update, and ProcessGenQueueCR,
        /// which empties it.
        /// </summary>
        Queue<GenSectionParam> genQueue = new Queue<GenSectionParam>();

        public void SetDataObject( GameObject goDataSource )
        {
            // Appends to procSectionsSet without clearing it, so a second call before Init adds
            // the processors again.
            if (goDataSource == null)
            {
                return;
            }

            DataProcHolder holder = goDataSource.GetComponent<DataProcHolder>();
            if (holder == null)
            {
                return;
            }

            this.repeatFirst = holder.repeatFirst;
            this.currTheme = holder.theme;
            Util.Log( "SetDataObject theme " + currTheme );

            foreach (GameObject goDataSet in holder.dataSet)
            {
                // Copy data processors into a manageable list
                DataProcSections dataproc = goDataSet.GetComponent<DataProcSections>();
                if (dataproc == null)
                {
                    continue;
                }
                if (dataproc.plane != runnerPlane)
                {
                    continue;
                }
                // A processor is dropped only when its preference key exists and holds a nonzero
                // int; a key stored as 0 keeps it.
                if (!string.IsNullOrEmpty(dataproc.prefsIgnoreFlag) && GameMgr.GetUDM().HasKey(dataproc.prefsIgnoreFlag))
                {
                    int ignoreFlagVal = GameMgr.GetUDM().GetInt(dataproc.prefsIgnoreFlag, 0);
                    if (ignoreFlagVal != 0)
                    {
                        continue;
                    }
                }
                procSectionsSet.Add(dataproc);
            }
        }

        public void StartGenerate()
        {
            // Use player's position to use as initial spawn
            Util.Log(GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // If no player is found, nextPos.x keeps its current value (0 after Init) and player
            // stays null, so the later power-up spacing is not scaled.
            GameObject goPlayer = GameMgr.Instance.GetPlayerGO();
            if (goPlayer != null && goPlayer.transform != null)
            {
                nextPos.x = goPlayer.transform.position.x + startSpace;
                player = goPlayer.GetComponent<RunnerController>();
            }

            // Used for calculation to avoid the same section when using different entry/exit points
            RefreshAllSections();

            // Coroutines started by string name can be stopped by that name. Stopping the consumer
            // before clearing the queue and restarting it drops all pending sections from an
            // earlier run.
            StopCoroutine("ProcessGenQueueCR");
            StopCoroutine("CopyChildrenCR");
            genQueue.Clear();
            Util.DeleteAllChildren(this.gameObject, string.Empty);
            StartCoroutine("ProcessGenQueueCR");
            this.gameObject.SetActive(true);

            currProcSections = null;
            // The first processor begins the run and its background music is started.
            if (procSectionsSet.Count > 0)
            {
                currProcSections = procSectionsSet[0];

                if (GetAudioMgr() != null)
                {
                    GetAudioMgr().SetBGMusic(currProcSections.bgMusic, true);
                }
            }
            // With no data, the finished notification goes out at once and Update stays idle.
            if (currProcSections == null)
            {
                Debug.LogWarning("NO DATA TO GENERATE RUN");
                GetNotifyMgr().PostNotify(NotifyType.RunGenerateFinished, this);
                generateActive = false;
            }
            else
            {
                generateActive = true;
            }
        }

        // Use this for initialization
        void Start()
        {
            Init();
        }

        // Update is called once per frame
        void Update()
        {
            // Gating order: inactive, then the delay timer, then the look-ahead limit; only after
            // all three pass is one section picked.
            if(!generateActive)
            {
                return;
            }

            delay.Update(Time.deltaTime);
            if (!delay.IsReady())
            {
                return;
            }

            if( CheckNextPosTooFar() )
            {
                // Once the cursor is far enough ahead, the timer is restarted so the camera
                // distance is not checked again until it is ready.
                delay.Reset();
                return;
            }

            GenerateNewObstacle();
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
            // Do stuff before the scene is restarted
            StopCoroutine("ProcessGenQueueCR");
            // Stops the pending work; the player's position is saved so that a later StartGenerate
            // can age used sections by the distance covered in between.
            StopCoroutine("CopyChildrenCR");
            genQueue.Clear();
            if(player != null)
                disabledPos = player.transform.position;
            Util.LogDebug("GenerateSectionNew::OnDisable()");
            Util.LogDebug("disabledPos = " + disabledPos);
        }

        public void Init()
        {
            // section Data
            currProcSections = null;
            nextPos = new Vector3();
            notifiedGenerated = false;

            // Runtime State
            isPlayMode = false;
            generateActive = false;
            lastPowerUpX = 0;

            // Cached Computation
            cameraOrthSize = 0;
            cameraHalfWidth = 0;

            currProcSectionsIdx = 0;
            currPartIdx = 0;
            currSubPartIdx = 0;
            currTotalLength = 0;
            prevSubPartIdx = 0;
            prevPart = null;

            obstacleSet.Clear();
            procSectionsSet.Clear();
            allSections.Clear();
            genQueue.Clear();
            // Forced ready so the first Update after StartGenerate picks a section at once.
            delay.ForceReady();
        }

        void IncSubPartIdx()
        {
            ++currSubPartIdx;
        }

        void IncPartIdx()
        {
            ++currPartIdx;
            // prevSubPartIdx of -1 means the first random pick in the new part is never rejected
            // as a repeat.
            currSubPartIdx = 0;
            prevSubPartIdx = -1;
            currTotalLength = 0;
        }

        void IncProcSectionsIdx()
        {
            // Moves to the next processor and resets the part, sub-part and length counters for
            // it.
            ++currProcSectionsIdx;
            currPartIdx = 0;
            currSubPartIdx = 0;
            prevSubPartIdx = -1;
            currTotalLength = 0;
            if (currProcSectionsIdx >= procSectionsSet.Count)
            {
                // Repeat the whole list again
                currProcSectionsIdx = currProcSectionsIdx % procSectionsSet.Count;

                if( currProcSectionsIdx == 0 && !repeatFirst && procSectionsSet.Count > 1 )
                {
                    currProcSectionsIdx++;
                }
            }

            DataProcSections nextSections = GetDataProcSections(currProcSectionsIdx);
            currProcSections = nextSections;
            if( nextSections != null && GetAudioMgr() != null )
            {
                GetAudioMgr().SetBGMusic(nextSections.bgMusic, true);
            }

            Util.Log("Current section data = " + currProcSectionsIdx);
        }

        bool CheckNextPosTooFar()
        {
            // Without a main camera this returns false, so generation is never held back.
            if(Camera.main == null)
            {
                return false;
            }

            // Deletion is already handled by DeleteSection. Do not delete here.
            if( cameraOrthSize != Camera.main.orthographicSize)
            {
                // Example: orthographic size 5 on 1920x1080 gives height 10, width about 17.78 and
                // half width about 8.89. With the camera at x 0 and lookAhead 30, generation
                // pauses once nextPos.x passes about 38.89.
                float camHeight = Camera.main.orthographicSize * 2;
                float camWidth = camHeight / Screen.height * Screen.width;
                cameraHalfWidth = camWidth * 0.5f;
            }

            float camRight = Camera.main.transform.position.x + cameraHalfWidth;
            if ( nextPos.x > (camRight + lookAhead) )
            {
                // The first time the cursor gets far enough ahead counts as the initial run being
                // generated.
                if(!notifiedGenerated && GetNotifyMgr() != null)
                {
                    GetNotifyMgr().PostNotify(NotifyType.RunGenerateFinished, this);
                    notifiedGenerated = true;
                }

                return true;
            }

            return false;
        }

        // Ensure "used" members of section data are set correctly to prevent choosing the same section
        void RefreshAllSections()
        {
            // Adds to allSections without clearing it; Init is what empties the list.
            if (GetGameStateMgr() == null)
            {
                return;
            }
            GameState state = GetGameStateMgr().GetCurrentState();
            if (state == null)
            {
                return;
            }
            GameObject goBase = state.goBase;
            if (goBase == null)
            {
                return;
            }

            // Example: disabled at x 100 and now at x 160, so 60 is added to each section's used
            // distance instead of resetting usage. A disabledPos.x of 0 or less, or a player now
            // behind it, resets usage.
            float lastUsedDistance = 0.0f;    // Used to calculate alwaysUsed sections when continuing a disabled run.
            if (player != null)
            {
                Vector3 currPlayerPos = player.transform.position;
                if (disabledPos.x > 0 && disabledPos.x < currPlayerPos.x)
                {
                    lastUsedDistance = currPlayerPos.x - disabledPos.x;
                }
            }
            if (lastUsedDistance != 0)
            {
                Util.LogDebug("lastUsedDistance += " + lastUsedDistance);
            }

            // The true argument includes inactive children, so disabled template sections are
            // still candidates.
            DataSection[] datasections = goBase.GetComponentsInChildren<DataSection>(true);
            foreach (DataSection ds in datasections)
            {
                if (ds == null || ds.gameObject == null)
                {
                    continue;
                }
                if (ds.plane != runnerPlane)
                {
                    continue;
                }
                if (lastUsedDistance <= 0)
                {
                    ds.InitUsed();
                }
                else
                {
                    ds.AddLastUsedDistance(lastUsedDistance);
                }
                allSections.Add(ds.gameObject);
                // Runs once per kept section here, before any auto selection reads its difficulty
                // range.
                ds.ComputeMinMax();
            }
        }

        // Refresh obstacle data list from processed data
        void RefreshObstacleSet(InfoProcPart part)
        {
            // Cleared first, so an early return below leaves the part with no obstacles.
            obstacleSet.Clear();
            if (GetGameStateMgr() == null)
            {
                return;
            }
            GameState state = GetGameStateMgr().GetCurrentState();
            if (state == null)
            {
                return;
            }
            GameObject goBase = state.goBase;
            if (goBase == null)
            {
                return;
            }

            // A null separator array splits on whitespace and empty entries are dropped, so "RockA
            // RockB" gives two names. Names that are not found are skipped, which shifts later
            // indexes down.
            string[] obstacleNames = part.obstacleNames.Split((string[])null, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string obstacleName in obstacleNames)
            {
                GameObject obs = Util.Find(goBase, obstacleName);
                if (obs == null)
                {
                    continue;
                }
                obstacleSet.Add(obs);
            }

            // A new part always starts its sequential walk from its first found obstacle.
            currSubPartIdx = 0;
        }

        DataProcSections GetDataProcSections( int index )
        {
            // Out-of-range indexes give null; GenerateNewObstacle treats that as having nothing
            // left and stops generating.
            if (index < 0 || index >= procSectionsSet.Count)
            {
                return null;
            }
            
            if(procSectionsSet.Count <= 0)
            {
                return null;
            }
            return procSectionsSet[index];
        }

        bool InRange(float val, float min, float max, bool inclusive = true)
        {
            // Example: InRange(3, 1, 3) is true, but with inclusive false it is false.
            return inclusive ? (min <= val && val <= max) : (min < val && val < max);
        }

        bool GenerateNewObstacle()
        {
            // Queues at most one section per call. True means a section was queued or an empty
            // part was skipped; false means the part or processor moved on, or a random draw
            // repeated.
            DataProcSections dataSections = GetDataProcSections(currProcSectionsIdx);
            if (dataSections == null)
            {
                generateActive = false;
                return false;
            }

            InfoProcPart part = dataSections.GetPart(currPartIdx);

            // A null part means the processor's parts are used up, so the next processor is taken
            // and used from the next call on.
            if (part == null)
            {
                IncProcSectionsIdx();
                return false;
            }

            if (part != prevPart)
            {
                RefreshObstacleSet(part);
                prevPart = part;

                // A non-auto part with no found obstacles becomes plain empty space. Example: a
                // length of 50 moves the cursor 50 and goes on to the next part.
                if (obstacleSet.Count <= 0 && !part.auto)
                {
                    nextPos.x += part.length;
                    IncPartIdx();
                    return true;
                }
            }

            if (part.random || part.auto)
            {
                // Decide how long the random section should be
                if (currTotalLength <= part.length)
                {
                    if (part.auto)
                    {
                        float diffNumIncrements = 0;
                        if (part.diffIncDist > 0)
                        {
                            // The difficulty window moves up one unit for each diffIncDist of
                            // length generated in this part. Example: min 1, max 3, diffIncDist 50
                            // and 100 done give a window of 3 to 5. A diffIncDist of zero or less
                            // keeps it fixed.
                            diffNumIncrements = currTotalLength / part.diffIncDist;
                        }
                        float diffMin = part.diffMinMax.min + diffNumIncrements;
                        float diffMax = part.diffMinMax.max + diffNumIncrements;
                        // Choose random sections up to the given difficulty up to section.length
                        int totalValidFrequency = 0;
                        int totalValidFrequencyNoDiffInc = 0;
                        int totalValidFrequencyNoDiff = 0;
                        int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
                        List<DataSection> validSet = new List<DataSection>();
                        List<DataSection> validSetNoDiffIncrement = new List<DataSection>();
                        List<DataSection> validSetNoDiffOnly = new List<DataSection>();
                        foreach (GameObject go in allSections)
                        {
                            if(go == null)
                            {
                                continue;
                            }

                            DataSection ds = go.GetComponent<DataSection>();
                            if(ds == null)
                            {
                                continue;
                            }

                            if( ds.playerLevel > playerLevel )
                            {
                                continue;
                            }

                            if ( !ds.CanUse(nextPos.x) )
                            {
                                continue;
                            }

                            if( !ds.ValidWithTheme(currTheme) )
                            {
                                continue;
                            }

                            // A section matches when its min or max falls inside the window. A
                            // section whose range strictly encloses the window, such as 0 to 10
                            // against 3 to 5, does not match.
                            if (!ds.alwaysUsed
                                && !InRange(ds.GetDiffMin(), diffMin, diffMax)
                                && !InRange(ds.GetDiffMax(), diffMin, diffMax))
                            {
                                if (InRange(ds.GetDiffMin(), (diffMin - diffNumIncrements), (diffMax - diffNumIncrements))
                                    || InRange(ds.GetDiffMax(), (diffMin - diffNumIncrements), (diffMax - diffNumIncrements)))
                                {
                                    totalValidFrequencyNoDiffInc += ds.frequency;
                                    totalValidFrequencyNoDiff += ds.frequency;

                                    validSetNoDiffIncrement.Add(ds);
                                    validSetNoDiffOnly.Add(ds);
                                }
                                else
                                {
                                    totalValidFrequencyNoDiff += ds.frequency;

                                    validSetNoDiffOnly.Add(ds);
                                }

                                continue;
                            }

                            totalValidFrequency += ds.frequency;
                            totalValidFrequencyNoDiffInc += ds.frequency;
                            totalValidFrequencyNoDiff += ds.frequency;

                            validSet.Add(ds);
                            validSetNoDiffIncrement.Add(ds);
                            validSetNoDiffOnly.Add(ds);
                        }

                        // Falls back first to the unshifted window, then to any eligible section,
                        // so a high difficulty shift does not stall the run.
                        if (validSet.Count <= 0)
                        {
                            Util.LogWarning("Can't pick a valid section: diffMin=" + diffMin + "; diffMax=" + diffMax 
                                + "; playerLevel=" + playerLevel + "; currTheme=" + currTheme);
                            if (validSetNoDiffIncrement.Count > 0)
                            {
                                Util.LogWarning("Using validSetNoDiffInc. Count = " + validSetNoDiffIncrement.Count);
                                validSet = validSetNoDiffIncrement;
                                totalValidFrequency = totalValidFrequencyNoDiffInc;
                            }
                            else
                            {
                                Util.LogWarning("Using validSetNoDiff. Count = " + validSetNoDiffOnly.Count);
                                validSet = validSetNoDiffOnly;
                                totalValidFrequency = totalValidFrequencyNoDiff;
                            }
                        }

                        int currFrequency = 0;
                        // Weighted pick over cumulative frequency. Example: frequencies 2, 5 and 3
                        // total 10; a draw of 6 passes 2, lands under 7 and picks the second. With
                        // a total of 0 nothing is picked and the part ends.
                        int randFrequency = Random.Range(0, totalValidFrequency);


                        foreach (DataSection ds in validSet)
                        {
                            currFrequency += ds.frequency;
                            if (randFrequency < currFrequency)
                            {
                                // Truncated before spacing so the length added below covers both
                                // the gap and the section width.
                                int currPosX = (int)nextPos.x;

                                float space = part.space.GetRandomInt();
                                nextPos.x += space;

                                // Usage is recorded at the section's left edge, which CanUse later
                                // compares against nextPos.x.
                                ds.SetUsed(nextPos.x);
                                GenerateSection(ds.gameObject, true, diffMin, diffMax);

                                // Example: cursor 100, space 4, collider width 20 gives a cursor
                                // of 124 and adds 24. Without this, currTotalLength would never
                                // reach part.length.
                                currTotalLength += (int)nextPos.x - currPosX;   // Required to avoid infinite loop

                                return true;
                            }
                        }
                    }
                    else
                    {
                        int numRandom = obstacleSet.Count;

                        // Random.Range with ints excludes the upper bound, so last + 1 covers
                        // every index. A repeat of the previous index draws nothing this frame;
                        // the next Update tries again, still in this part.
                        int last = numRandom - 1;
                        int currIdx = Random.Range(0, last + 1);
                        // A one-entry set may repeat freely; otherwise a repeat returns false and
                        // leaves all state unchanged.
                        if (numRandom == 1 || (prevSubPartIdx != currIdx && numRandom > 1))
                        {
                            int currPosX = (int)nextPos.x;

                            float space = part.space.GetRandomInt();
                            nextPos.x += space;

                            GenerateSection(obstacleSet[currIdx]);
                            prevSubPartIdx = currIdx;

                            currTotalLength += (int)nextPos.x - currPosX;   // Required to avoid infinite loop

                            return true;
                        }
                        return false;
                    }
                }
            }
            else
            {
                // Sequential parts spawn their found obstacles in order with spacing before each.
                // Once the index passes the end, control falls through to the next part.
                int use = currSubPartIdx;
                if (use >= 0 && use < obstacleSet.Count)
                {
                    float space = part.space.GetRandomInt();
                    nextPos.x += space;

                    GenerateSection(obstacleSet[use]);
                    prevSubPartIdx = use;
                    IncSubPartIdx();

                    return true;
                }
            }

            // Reached when a random or auto part has filled its length, a sequential list is done,
            // or an auto pick found nothing.
            IncPartIdx();

            return false;
        }

        void GenerateSection(GameObject section)
        {
            // Non-auto sections carry a zero difficulty range into ActivateCoroutine.
            GenerateSection(section, false, 0, 0);
        }

        void GenerateSection( GameObject section, bool auto, float diffMin, float diffMax )
        {
            // The queued posX is the cursor before the width is added, so it is the section's left
            // edge. The cursor then moves past the collider width; a section without BoxCollider2D
            // adds only its spacing.
            if(section != null)
            {
                GenSectionParam param = new GenSectionParam();
                param.source = section;
                param.auto = auto;
                param.diffMin = diffMin;
                param.diffMax = diffMax;
                param.posX = nextPos.x;
                genQueue.Enqueue(param);
            }

            BoxCollider2D b2d = section.GetComponent<BoxCollider2D>();
            if(b2d)   // if it has collider
            { 
                nextPos.x += b2d.size.x;
            }
        }

        IEnumerator ProcessGenQueueCR()
        {
            // Handles one queued section at a time. While empty it polls every 2/60 s, and each
            // item may span many frames because of the child copying and activation waits.
            while (true)
            {
                if(genQueue.Count <= 0)
                {
                    yield return new WaitForSeconds(2.0f/60.0f);
                    continue;
                }

                GenSectionParam param = genQueue.Dequeue();
                if(param == null || param.source == null)
                {
                    continue;
                }

                GameObject source = param.source;
				
				// Push all children out of the source before instantiating it
                GameObject temp = new GameObject("Temp");
                temp.transform.parent = source.transform.parent;
				temp.transform.localPosition = source.transform.localPosition;
				
                List<Transform> children = new List<Transform>();
                foreach (Transform child in source.transform)
                {
                    children.Add(child);
                }
                // Children are gathered into a list before reparenting because changing parents
                // while enumerating the transform would change the collection being walked.
                foreach (Transform child in children)
                {
                    child.parent = temp.transform;
                }

				// Create a new prefab to show
                GameObject clone = (GameObject)Instantiate(source);
                clone.SetActive(true);
                clone.transform.parent = this.transform;
                // Reset here and set to the final position below, once the collider offset is
                // known.
                clone.transform.localPosition = Vector3.zero;

				// Restore the children and destroy the temporary holder
                foreach (Transform child in children)
                {
                    // Children go back to the source template, so the template is left as it was
                    // for later picks.
                    child.parent = source.transform;
                }
				Destroy(temp);
                children = null;

				// Adjust the clone position
                Vector3 tempPos = new Vector3();
                BoxCollider2D b2d = clone.GetComponent<BoxCollider2D>();
                if (b2d)   // if it has collider
                { 
                    float halfWidth = b2d.size.x * 0.5f;
				    float minX = b2d.center.x - halfWidth;
				    float xOffset = -minX;
				
                    tempPos.x += xOffset;
                }
				tempPos.x += param.posX;
				
                clone.transform.localPosition = tempPos;
                clone.AddComponent("DeleteSection");

                CopyChildrenParam copyParam = new CopyChildrenParam();
                copyParam.parentSrc = param.source;
                copyParam.parentDst = clone;
                // Waits until every child is copied, because the coin and curvy searches below
                // look through the clone's children.
                yield return StartCoroutine( "CopyChildrenCR", copyParam );

                // Only non-auto sections keep one random coin group and move their GenerateCurvy
                // objects under this object with a DeleteObject added.
                if (!param.auto)
                {
                    // Destroy generation coins after picking a set
                    List<GameObject> genCoinSet = new List<GameObject>();
                    Util.GetObjectsWithTag(clone, "GenCoin", genCoinSet, true);
                    ProcessCoinGroup(genCoinSet);

                    GenerateCurvy[] genCurvies = clone.GetComponentsInChildren<GenerateCurvy>();
                    foreach (GenerateCurvy gc in genCurvies)
                    {
                        gc.transform.parent = this.transform;
                        if(gc.gameObject != null)
                            gc.gameObject.AddComponent<DeleteObject>();
                    }
                }

                // Start the coroutine for animation generated object
                clone.SetActive(true);
                DataSection ds = clone.GetComponent<DataSection>();
                if( ds != null )
                {
                    // Waits for the section's activation with the difficulty window it was picked
                    // for.
                    yield return StartCoroutine( ds.ActivateCoroutine(param.diffMin, param.diffMax) );
                }

                // Generate powerups after the section's width has been determined
                if ( param.auto )
                {
                    List<GameObject> powerUpSet = new List<GameObject>();
                    Util.GetObjectsWithTag(clone, "GenPowerUp", powerUpSet, true);
                    PowerUpCollect[] powerups = clone.GetComponentsInChildren<PowerUpCollect>(true);
                    foreach(PowerUpCollect p in powerups )
                    {
                        powerUpSet.Add(p.gameObject);
                    }
                    if( powerUpSet.Count > 0 )
                    {
                        // Starts at 0, so groups lying entirely at negative x measure as 0.
                        float farthestX = 0.0f;
                        foreach( GameObject go in powerUpSet )
                        {
                            float posX = go.transform.position.x;
                            if( farthestX < posX )
                            {
                                farthestX = posX;
                            }
                        }

                        float minPowerUpSpace = currProcSections.minPowerUpSpace;
                        if (player != null)
                        {
                            minPowerUpSpace *= player.GetBoostPowerUpDistMult();
                        }
                        else
                        {
                            Debug.LogWarning("player == null");
                        }

                        if( lastPowerUpX <= 0 || (farthestX - lastPowerUpX) > minPowerUpSpace )
                        {
                            lastPowerUpX = farthestX;
                        }
                        else
                        {
                            foreach (GameObject go in powerUpSet)
                            {
                                Destroy(go);
                            }
                        }

                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        class CopyChildrenParam
        {
            public GameObject parentSrc;
            public GameObject parentDst;
        }

        /// <summary>
        /// Clones each direct child of the source, each with its own subtree at once, under the
        /// destination. It copies the local transform and the active flag, then waits two frames
        /// per child; 10 children take about 20 frames.
        /// </summary>
        IEnumerator CopyChildrenCR(CopyChildrenParam p)
        {
            if (p == null || p.parentDst == null || p.parentSrc == null)
            {
                yield break;
            }

            GameObject parentDst = p.parentDst;
            GameObject parentSrc = p.parentSrc;

            foreach (Transform tSrc in parentSrc.transform)
            {
                GameObject childSrc = tSrc.gameObject;
                GameObject childDst = (GameObject)Instantiate(tSrc.gameObject);
                // A null child still costs a frame before the loop moves on.
                if (childSrc == null || childDst == null)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                childDst.transform.parent = parentDst.transform;
                childDst.transform.localPosition = childSrc.transform.localPosition;
                childDst.transform.localScale = childSrc.transform.localScale;
                childDst.transform.localRotation = childSrc.transform.localRotation;
                // Keeps children that are hidden in the template hidden in the clone.
                childDst.SetActive(childSrc.activeSelf);

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            yield break;
        }

        // Choose a random group of coins to collect
        void ProcessCoinGroup(List<GameObject> genCoinSet)
        {
            Debug.LogWarning("ProcessCoinGroup is still being used");
            // Keeps one random group active; the others are destroyed only when isPlayMode is set.
            // An empty list draws 0 and the loop does nothing.
            int keepIdx = Random.Range(0, genCoinSet.Count);
            for (int i = 0; i < genCoinSet.Count; i++)
            {
                if (i == keepIdx)
                {
                    genCoinSet[i].SetActive(true);
                }
                else if (isPlayMode)
                {
                    Destroy(genCoinSet[i]);
                }
            }
        }
    }
}
