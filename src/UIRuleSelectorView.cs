/*
 * Builds numbered rule-section buttons under Content from a string array. It reports each click to
 * the logic layer as "end_rule_section", passing the button's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRuleSelectorView : UITransitionComponent
{
    public GameObject RuleElement;
    public GameObject Content;

    private List<GameObject> elements = new List<GameObject>();

    public void Init (string[] sections)
    {
        // The build happens only once; later calls with different sections are ignored.
        if (elements.Count == 0)
        {
            for (int i = 0; i < sections.Length; i++)
            {
                GameObject item = CreateItem(RuleElement, sections[i], i + 1);
                item.transform.SetParent (Content.transform, false);

                elements.Add(item);
                // The name is zero-based while the label is one-based: the first section is named
                // "0" and labelled "1. Name".
                item.name = i.ToString();

                StaticHelpers.AddListenerToButton(item.GetComponent<Button>(), OnBtnClick);
            }
        }
    }

    public override void OnBtnClick(string name)
    {
        // The clicked name is sent as a one-element array.
        SendActiveLogic("end_rule_section", new object[]{name});
    }

    GameObject CreateItem (GameObject prefab, string sectionName, int index)
    {
        GameObject temp = Instantiate (prefab);
        temp.GetComponentInChildren<Text>().text = string.Format("{0}. {1}", index, sectionName);

        return temp;
    }

    void Update ()
    {

    }
}
