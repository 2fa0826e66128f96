using UnityEngine;
using System.Collections;

namespace LORVINEX
{
public class UITutorial : UIBase
{
	public UITutorial() { }

	public override void Show (Hashtable param)
	{
		base.Show (param);
		// Without a usable "tutorial" step the base show still runs, but no group or labels are
		// changed.
		if (param == null) {	//has to have param!
			return;
		}
		if (!param.ContainsKey("tutorial")) {	//...and the tutorial that came, too!
			return;
		}

		InfoTutorialStep tut = (InfoTutorialStep)param["tutorial"];
		if (tut == null) {
			return;
		}
		Util.Log("UITutorial::Show");

		//iterate through childern and active/deactive accordingly
		GameObject group = null;
		// Only direct children are groups; the one named by uiGroup is shown, all others hidden.
		foreach (Transform group2 in transform) {		//foreacth uisection in utiutorial
			if (group2.gameObject.name == tut.uiGroup) {		//set ui group to active if name matches, otherwise deactive it
				NGUITools.SetActive(group2.gameObject, true);
				group = group2.gameObject;
			}
			else {
				NGUITools.SetActive(group2.gameObject, false);
			}
		}

		// Labels are searched under the matched group, or the whole tutorial if no child matched.
		GameObject parent = (group != null) ? group : gameObject;

		//set label1 and label2
		if (!string.IsNullOrEmpty(tut.uiLabel1)) {
			GameObject label1Go = Util.Find(parent, "Label1");
			SetLabel(label1Go, tut.uiLabel1);
		}
		if (!string.IsNullOrEmpty(tut.uiLabel2)) {
			GameObject label2Go = Util.Find(parent, "Label2");
			SetLabel(label2Go, tut.uiLabel2);
		}
	}

	private void SetLabel(GameObject go, string text)
	{
		if (go == null) {
			return;
		}
		UILabel label = go.GetComponent<UILabel>();
		if (label == null) {
			return;
		}
		// Step texts are localisation keys, not display text.
		label.text = Util.GetLoc(text);
	}
}
}
