/*
 * Holds the in-app purchase entries as a lazily created singleton. The first call to Ptr builds
 * the manager, which reads the shop XML resource into the list. Each inapp node becomes an entry
 * built from its id, cosmetic and atlas params. Whenever the file loads, SPECIAL_UNLOCK_ALL is
 * then appended, along with any special-offer and PURCHASE_LEVEL ids that IsBought reports.
 * GetInapp searches this list, and PurchaseAllCosmeticItems sets a purchased flag in the cloud
 * preferences for each cosmetic entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InappManager
{
    private InappManager()
    {
        Load("xml/shop");
    }

    private List<Inapp> m_inapps = new List<Inapp>();

    private static InappManager ptr = null;
    public static InappManager Ptr()
    {
        if (ptr == null)
        {
            ptr = new InappManager();
        }

        return ptr;
    }

    public List<Inapp> GetInapps()
    {
        return m_inapps;
    }

    public Inapp GetInapp(string id)
    {
        foreach(Inapp i in m_inapps)
        {
            if (i.id == id)
                return i;
        }
        
        // An unknown id yields a new non-cosmetic entry with an empty atlas instead of null. It is
        // not stored, so each lookup of that id builds a fresh object.
        return new Inapp(id, false, "");
    }

    public void PurchaseAllCosmeticItems()
    {
        foreach (Inapp inapp in GetInapps())
        {
            if (inapp.isCosmetic)
            {
                // The key is "inapp_" followed by the id, and its value is set to 1.
                CloudPlayerPrefs.Ptr().SetInt("inapp_" + inapp.id, 1);
            }
        }
    }

    public void Load(string path)
    {
        TextAsset text = Resources.Load(path) as TextAsset;
        // A missing resource leaves the current list untouched, because Clear only runs once the
        // asset is found.
        if (text == null)
        {
            Debug.Log(path + " not found");
            return;
        }

        m_inapps.Clear();

        XMLNode root = XMLParser.Parse(text.text);

        ArrayList mapNodes = root.GetNodeList("inapps>0>inapp");
        foreach (XMLNode node in mapNodes)
        {
            string id = string.Empty, atlas = string.Empty;
            // An entry without a cosmetic param counts as cosmetic, and any value other than
            // "true" in any letter case makes it non-cosmetic. A missing id param leaves the id
            // empty.
            bool isCosmetic = true;
            ArrayList pnl = node.GetNodeList("param");
            foreach (XMLNode n in pnl)
            {
                if (n.GetValue("@name") == "id")
                    id = (string)n["@value"];
                else if (n.GetValue("@name") == "cosmetic")
                    isCosmetic = ((string)n["@value"]).ToLower() == "true";
                else if (n.GetValue("@name") == "atlas")
                    atlas = (string)n["@value"];
            }

            Inapp inapp = new Inapp(id, isCosmetic, atlas);
            m_inapps.Add(inapp);
        }

        //try to get the special offer items as well and just add them to the list
        for (int i = 1000, j = 1100; i < j; i++)
        {
            // i runs from 1000 to 1099, so 100 ids are probed and only the bought ones are kept.
            Inapp inapp = new Inapp("SPECIAL" + i, false, string.Empty);
            if (inapp.IsBought())
                m_inapps.Add(inapp);
        }

        // This one is added without a purchase check, unlike the ids probed before and after it.
        m_inapps.Add(new Inapp("SPECIAL_UNLOCK_ALL", false, string.Empty));

        //check for "purchase level x" items
        for (int i = 1; i <= 40; i++)
        {
            // Probes PURCHASE_LEVEL1 through PURCHASE_LEVEL40.
            Inapp inapp = new Inapp("PURCHASE_LEVEL" + i, false, string.Empty);
            if (inapp.IsBought())
                m_inapps.Add(inapp);
        }

    }
}
