/*
 * Replaces placeholder texts anywhere under a canvas with text assets chosen by system language
 * when the scene starts, walking the hierarchy recursively.
 */
using UnityEngine;
using UnityEngine.UI;

public class Localize : MonoBehaviour {

    public Canvas canvas;

	// Use this for initialization
	void Start () {
        foreach (Transform childTransform in canvas.transform)
        {
            ChangeText(childTransform);
        }
	}

    void ChangeText(Transform child)
    {
        var obj = child.gameObject;
        Text text = obj.GetComponent<Text>();
        if (text != null && text.text.StartsWith("_STR_"))
        {
            // The five-character _STR_ prefix is dropped and the rest names a resource: _STR_Help
            // loads Text/Help, or Text/Help_ja on a Japanese system; a missing asset leaves the
            // placeholder in place.
            string resname = "Text/" + text.text.Substring(5);
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                resname += "_ja";
            }
            TextAsset textAsset = Resources.Load(resname, typeof(TextAsset)) as TextAsset;
            if (textAsset != null)
            {
                text.text = textAsset.text;
            }
        }
        if (child.childCount > 0)
        {
            foreach (Transform childTransform in child)
            {
                ChangeText(childTransform);
            }
        }
    }

	// Update is called once per frame
	void Update () {
	}
}
