/*
 * Serializes the global calendar (day, month, year), the resource dictionary and
 * maxNinjaAmountRecruited into one string under NINJATYCOONGLOBALSAVE endpoints. Load reads the
 * fields back in the same order and then checks itself by re-saving.
 */
using System;
using UnityEngine;

public static partial class NinjaTycoon {

    private static class GlobalSave {

        public static string Save() {
            string[] saveArr = new string[] {
                "" + day,
                "" + month,
                "" + year,
                MyUtils.Save_Dictionary(resourceDic, (Resource.Type resourceType) => {
                    return "" + (int)resourceType;
                }, (Resource resource) => {
                    return "" + resource.amount;
                }, ":", "#DIC#"),
                "" + maxNinjaAmountRecruited,
            };
            return MyUtils.SaveStringWithEndpoints(saveArr, "NINJATYCOONGLOBALSAVE");
        }

        public static void Load(string save) {
            string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "NINJATYCOONGLOBALSAVE");
            day = int.Parse(saveArr[0]);
            month = int.Parse(saveArr[1]);
            year = int.Parse(saveArr[2]);
            resourceDic = MyUtils.Load_Dictionary(saveArr[3], (string s) => {
                return (Resource.Type)int.Parse(s);
            }, (string s) => {
                return new Resource {
                    amount = int.Parse(s),
                };
            }, ":", "#DIC#");
            // The loader builds Resource objects with only an amount, so each one's type is filled
            // in from its dictionary key.
            foreach (Resource.Type resourceType in resourceDic.Keys) {
                resourceDic[resourceType].type = resourceType;
            }

            maxNinjaAmountRecruited = int.Parse(saveArr[4]);

            // Round-trip check: if re-saving the loaded state does not give back the same string,
            // both strings are logged; loading still goes ahead.
            if (Save() != save) {
                Debug.LogError("Invalid Save!\n" + Save() + "\n" + save);
            }
        }

    }

}
