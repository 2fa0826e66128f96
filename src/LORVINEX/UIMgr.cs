/*
 * Keeps a name-keyed cache of the UI screens under the "UI Root" object and orders the visible
 * ones by NGUI panel depth. Init subscribes to notifications, and once loading finishes each root
 * child is cached and deactivated. Show, hide and toggle requests are looked up by name,
 * preferring a variant with the _Lantevia suffix, and passed to the screen's UIBase. Show-start
 * and hide-finished notifications keep visibleSet in display order, and after each change
 * ActivateTopPanel renumbers depths and gives focus only to the top screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LORVINEX;
using UnityEngine;

namespace LORVINEX
{
// ----------
// class UIMgr
// ----------
public class UIMgr
{
	/// <summary>
	/// Appended to a requested name; a cached screen with this suffix wins over the plain name in
	/// FindUI and DestroyUI.
	/// </summary>
	const string LANTEVIA_POSTFIX = "_Lantevia";
    
    private GameObject goUIRoot = null ;
    private NotifyMgr notifyMgr = null ;

    public Dictionary<string, GameObject> uiSet = new Dictionary<string,GameObject>();
    /// <summary>
    /// Screens in stacking order: the last entry is drawn highest, and a screen being shown is
    /// moved to the end.
    /// </summary>
    private List<GameObject> visibleSet = new List<GameObject>();

    /// <summary>
    /// The gap between top-level panel depths. Sub-panels take the values in between, so at most
    /// nine per screen stay below the next screen.
    /// </summary>
    private int depthMult = 10;

    /// <summary>
    /// Index in visibleSet of the highest non-hiding screen; it is reset to 0 on each recompute.
    /// </summary>
    public int topLevel
    {
        get;
        set;
    }

    public void Init()
    {
        notifyMgr = GameMgr.Instance.GetNotifyMgr() ;

        if (notifyMgr != null)
        {
            notifyMgr.AddListener(NotifyType.LoadFinished, OnLoadFinished);
            notifyMgr.AddListener(NotifyType.UIShowStart, OnUIShowStart);
            notifyMgr.AddListener(NotifyType.UIHideFinished, OnUIHideFinished);
        }

        goUIRoot = GameObject.Find("UI Root") ;

        visibleSet.Clear();

        topLevel = 0;

        // In this case the cache is filled directly, without a load notification. That direct call
        // also removes the LoadFinished listener just added, and the state is then set to
        // mainmenu.
        if (GameMgr.Instance.runningSocialTestScene)
        {
            OnLoadFinished(null);

            GameMgr.Instance.GetGameStateMgr().SetState("mainmenu");
        }
    }

    /// <summary>
    /// The listener is removed before the scan so a later LoadFinished does not rescan. Nothing is
    /// cached when no UI Root was found at Init.
    /// </summary>
    private void OnLoadFinished(Notify n)
    {
        if (notifyMgr != null)
        {
            notifyMgr.RemoveListener(NotifyType.LoadFinished, OnLoadFinished);
        }


        // cache widget
        if (!goUIRoot)
        {
            return;
        }

        int children = goUIRoot.transform.childCount;
        for (int i = 0; i < children; ++i)
        {
            Transform child = goUIRoot.transform.GetChild(i);
            if (child.gameObject == null)
            {
                continue;
            }

            // GUI camera object will be self-skipped
            if (child.gameObject.GetComponent<UICamera>() != null)
            {
                continue;
            }

            // only first time s.t. repeatedly inactive widgets are disabled if uiSet[name] != null
            if (uiSet.ContainsKey(child.gameObject.name))
            {
                continue;
            }

            // Each cached screen starts inactive. A duplicate name keeps its first object, and the
            // later child with that name is neither cached nor deactivated.
            uiSet.Add(child.gameObject.name, child.gameObject);

            NGUITools.SetActive(child.gameObject, false);
        }
    }

    /// <summary>
    /// Accepts only a notification carrying a gameobject with a UIPanel, and rejects the one named
    /// UILoading, so that screen never enters the depth ordering.
    /// </summary>
    private bool OnUIToggleGuard(Notify n)
    {
        if (n == null || n.data == null)
            return false;

        if (!n.data.ContainsKey("gameobject"))
            return false;

        GameObject go = (GameObject) n.data["gameobject"];

        if (go == null)
            return false;

        if (go.name == "UILoading")
            return false;

        UIPanel panel = go.GetComponent<UIPanel>();

        if (panel == null)
            return false;
        
        return true;
    }

    private void OnUIShowStart(Notify n)
    {
        if (!OnUIToggleGuard(n))
            return;

        GameObject go = (GameObject) n.data["gameobject"];
        
        // Removing and then adding moves an already visible screen to the top instead of listing
        // it twice.
        if (visibleSet.Contains(go))
            visibleSet.Remove(go);

        visibleSet.Add(go);

        ActivateTopPanel();
    }

    private void OnUIHideFinished(Notify n)
    {
        if (!OnUIToggleGuard(n))
            return;
        
        GameObject go = (GameObject) n.data["gameobject"]; 

        UIPanel panel = go.GetComponent<UIPanel>();
        // Depth -1 puts the hidden panel below every ordered one; the guard has already ensured
        // the UIPanel exists.
        panel.depth = -1;

        if (visibleSet.Contains(go))
            visibleSet.Remove(go);

        ActivateTopPanel();
    }

    /// <summary>
    /// Example: with visibleSet [A, B, C] and none hiding, A gets depth 0, B 10 and C 20, and
    /// topLevel is 2; C's two sub-panels get 21 and 22. A skipped entry leaves a gap, because depth
    /// uses the list index rather than a count of drawn screens.
    /// </summary>
    private void ActivateTopPanel()
    {
        topLevel = 0;        

        for (int i = 0; i < visibleSet.Count; i++)
        {
            GameObject go = visibleSet[i];

            if (go == null)
                continue;

            UIPanel panel = go.GetComponent<UIPanel>();

            if (panel == null)
                continue;

            UIBase ui = go.GetComponent<UIBase>();

            if (ui == null)
                continue;

            if (ui.IsHiding())
                continue;

            panel.depth = i * depthMult;
            topLevel = i;
            
            int sub = 1;
            
            UIPanel[] panels = go.GetComponentsInChildren<UIPanel>();
            
            foreach (UIPanel subPanel in panels)
            {
                if (subPanel == panel)
                    continue;

                subPanel.depth = topLevel * depthMult + sub;

                sub++;
            }
        }

        foreach (GameObject go in visibleSet)
        {
            if (go == null)
                continue;

            UIPanel panel = go.GetComponent<UIPanel>();

            if (panel == null)
                continue;

            UIBase ui = go.GetComponent<UIBase>();

            if (ui == null)
                continue;

            if (ui.IsHiding())
                continue;

            // Focus goes to the screen whose depth equals topLevel times depthMult, which after
            // the first pass is the last non-hiding screen; all others lose focus.
            if (panel.depth == (topLevel * depthMult))
            {
                ui.SetFocus(true);
            }
            else
            {                
                ui.SetFocus(false);
            }
        }
    }

    private GameObject FindUI(string name)
    {
        GameObject go;

        if (uiSet.TryGetValue(name + LANTEVIA_POSTFIX, out go))
            return go;

        if (uiSet.TryGetValue(name, out go))
            return go;

        return null;
    }

    public UIBase GetUIBase(string name)
    {
        GameObject go = FindUI(name);
        if (go == null)
            return null;

        return go.GetComponent<UIBase>();
    }

    // toggle the visibility of UIPanel excluding Popup/loading/transition
    public bool ToggleUI(string name)
    {
        GameObject ui = FindUI(name);
        if (!ui)
            return false;

        UIBase uibase = ui.GetComponent<UIBase>();
        if (!uibase)
            return false;

        uibase.Toggle();
        return true;
    }


    /// <summary>
    /// Returns the name unchanged, so ShowUI and IsUIActive look up exactly the name they are
    /// given.
    /// </summary>
    private string GetUINameLayout(string name)
    {
        return name;
    }

    // (un)hide the visibility of UIPanel excluding Popup/loading/transition
    public bool ShowUI(string name)
    {
        return ShowUI(name, null);
    }

    public bool ShowUI(string nameBase, Hashtable param)
    {
        string nameLayout = GetUINameLayout(nameBase);

        GameObject ui = FindUI(nameLayout);
        if (!ui)
            return false;

        UIBase uibase = ui.GetComponent<UIBase>();
        if (!uibase)
            return false;
            
        uibase.Show(param);
        return true;
    }

    public bool HideUI(string name)
    {
        GameObject ui = FindUI(name);
        if (!ui)
            return false;

        UIBase uibase = ui.GetComponent<UIBase>();
        if (!uibase)
            return false;

        uibase.Hide();
        return true;
    }

    /// <summary>
    /// Hides every cached screen whose own active flag is set, wherever it sits in visibleSet.
    /// </summary>
    public void HideActiveUI()
    {
        foreach (GameObject go in uiSet.Values)
        {
            if (!go.activeSelf)
                continue;

            UIBase uibase = go.GetComponent<UIBase>();
            if (uibase == null)
                continue;

            uibase.Hide();
        }
    }

    public bool IsUIActive(string nameBase)
    {
        string nameLayout = GetUINameLayout(nameBase);

        GameObject ui = FindUI(nameLayout);
        if (!ui)
            return false;

        return ui.activeSelf;
    }

    public void NormalizeUI()
    {
    }

    /// <summary>
    /// Only one entry goes per call: when the suffixed screen exists, it alone is destroyed and the
    /// plain one stays cached.
    /// </summary>
    public bool DestroyUI(string name)
    {
        if (uiSet.ContainsKey(name + LANTEVIA_POSTFIX))
        {
            GameObject go;

            uiSet.TryGetValue(name + LANTEVIA_POSTFIX, out go);

            if (go != null)
                GameObject.Destroy(go);

            uiSet.Remove(name + LANTEVIA_POSTFIX);

            return true;
        }

        if (uiSet.ContainsKey(name))
        {
            GameObject go;

            uiSet.TryGetValue(name, out go);

            if (go != null)
                GameObject.Destroy(go);

            uiSet.Remove(name);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Works on a copy of data, so the caller's table keeps its own type entry; the copy is
    /// shallow, so the values themselves are shared.
    /// </summary>
    public void ShowOKDialog(string title, string body, Hashtable data)
    {
        Hashtable extendedData = null;
        
        if (data != null)
        {
            extendedData = (Hashtable)data.Clone();
        }
        else
        {
            extendedData = new Hashtable();
        }

        if (extendedData.ContainsKey("type"))
        {
            extendedData["type"] = "ok";
        }
        else
        {
            extendedData.Add("type", "ok");
        }

        ShowDialog(title, body, extendedData);
    }

    public void ShowDialog(string title, string body, Hashtable data)
    {
        // A request made while UIDialog is already active is dropped, not queued.
        if (IsUIActive("UIDialog"))
            return;

        Hashtable vData = null;
        
        if (data != null)
        {
            vData = (Hashtable)data.Clone();
        }
        else
        {
            vData = new Hashtable();
        }

        vData["dialogtitle"] = title;
        vData["dialogbody"] = body;

        ShowUI("UIDialog", vData);
    }

    /// <summary>
    /// Passes the yes and no delegate lists under fixed keys, and the overload above adds the title
    /// and body.
    /// </summary>
    public void ShowDialog(DataDialog data)
    {
        Hashtable _data = new Hashtable();
        _data["yesdelegatelist"] = data.yesDelegates;
        _data["nodelegatelist"] = data.noDelegates;
        
        ShowDialog(data.title, data.body, _data);
    }
}
}
