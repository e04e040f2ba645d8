/*
 * Store item whose owned flag lives in CloudPlayerPrefs under "inapp_" plus its id. The equipped
 * item is the single "equipped_iap" value, which defaults to "default_penguin". Buy records
 * ownership, deducts ice creams, completes a matching achievement, sends analytics, shows a
 * thank-you popup for real-money purchases and saves.
 */
using System;
using UnityEngine;

public class Inapp
{
    private bool isBought = false;

    public string id = "";

    public bool isCosmetic = false;

    public string atlas;

    public Inapp(string id, bool cosmetic, string atlas)
    {
        this.id = id;
        this.isCosmetic = cosmetic;
        this.atlas = atlas;

        if (id == "default_penguin")
        {
            // The default penguin counts as owned without any stored key.
            isBought = true;
        }
        else
        {
            isBought = CloudPlayerPrefs.Ptr().GetInt("inapp_" + id, 0) > 0;
        }
    }

    public bool IsBought()
    {        
        // A true result is cached. While the result is false, the stored value is read again, so a
        // purchase recorded later is picked up.
        if (isBought)
            return true;

        isBought = CloudPlayerPrefs.Ptr().GetInt("inapp_" + id, 0) > 0;
        return isBought;
    }

    public void Buy(int icecreams, float realmoney = 0f, bool syncWithCloud = true, string receipt = "")
    {
        // A cosmetic item is bought only once; a non-cosmetic one runs the whole purchase every
        // time.
        if (!isBought || !isCosmetic)
        {
            isBought = true;
            CloudPlayerPrefs.Ptr().SetInt("inapp_" + id, 1);

            if (icecreams != 0)
            {
                // The absolute price comes off a balance that defaults to 500, so the sign does
                // not matter: 500 with either -120 or 120 leaves 380.
                int icecreamsCurrently = CloudPlayerPrefs.Ptr().GetInt("icecreams", 500);
                icecreamsCurrently -= Math.Abs(icecreams);
                CloudPlayerPrefs.Ptr().SetInt("icecreams", icecreamsCurrently);
            }

            MyAchievement achievement = AchievementManager.Ptr().GetAchievement(id);

            if (achievement != null)
            {
                achievement.Complete(true);
            }

            if (isCosmetic)
            {
                AchievementManager.Ptr().CheckAchievement("BUY_COSMETIC_ITEM");
                AchievementManager.Ptr().CheckAchievement("BUY_ALL_COSMETIC_ITEMS");

                GA.API.Design.NewEvent("Icecreams:Sink:CosmeticPurchase:" + id, Mathf.Abs(icecreams));
            }
            else if (!Debug.isDebugBuild)
            {
                if (realmoney > 0)
                {
                    // Outside debug builds, a real-money purchase is logged in cents: 2.5 becomes
                    // 250, and the int cast truncates any fraction.
                    GA.API.Business.NewEvent("InAppPurchase", "USD", (int)(realmoney * 100f));
                }
                else
                {
                    GA.API.Design.NewEvent("Icecreams:Sink:LevelPurchase:" + id, Mathf.Abs(icecreams));
                }
            }

            if (realmoney > 0)
            {
                if (id != "SPECIAL_UNLOCK_ALL")
                    PopupHelper.ThankYouForPurchaseIcecreamPopup(icecreams, false, "ICECREAMS_ADDED");
                else
                    PopupHelper.ThankYouForLevelPack();
            }

            Debug.Log("Succesfully bought Inapp: " + id);

            CloudPlayerPrefs.Ptr().IncreaseSaveProgress();


            
        }
        else
        {
            Debug.Log("Tried to buy inapp but cosmetic already bought: " + id);
        }
        // Saves in both branches, even when nothing changed.
        CloudPlayerPrefs.Ptr().Save(false);
    }

    public void Equip()
    {
        CloudPlayerPrefs.Ptr().SetString("equipped_iap", id);
        CloudPlayerPrefs.Ptr().Save(false);
    }

    public bool IsEquipped()
    {
        return CloudPlayerPrefs.Ptr().GetString("equipped_iap", "default_penguin") == id;
    }

    public static Inapp GetEquippedInapp()
    {
        return InappManager.Ptr().GetInapp(CloudPlayerPrefs.Ptr().GetString("equipped_iap", "default_penguin"));
    }
}
