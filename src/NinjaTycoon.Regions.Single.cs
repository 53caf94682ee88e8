/*
 * Saves and restores which ninja fills each slot of a region. Each slot is stored as the ninja's
 * save id, or "-1" when empty. On load, the ids are resolved back to ninjas only when
 * LoadLinkReferences runs, after other objects can exist.
 */
using System;
using UnityEngine;

public static partial class NinjaTycoon {
    public static partial class Regions {
        public partial class Single {
            public enum Type {
                R1_1, R1_2, R1_3,
                R2_1, R2_2, R2_3, R2_4,
                R3_1, R3_2, R3_3, R3_4, R3_5,
            }

            public class NinjaSlot {
                public NinjaTycoon.Ninja.Skill.Type skillSpecType;
                public Ninja ninja;
            }



            public string Save_Single() {
                string[] arr = new string[] {
                MyUtils.Save_Array(ninjaSlotArr, ninjaSlot => ninjaSlot.ninja == null ? "-1" : ninjaSlot.ninja.SaveId().ToString(), "#NINJASLOTARR#"),

                "",
            };
                return MyUtils.SaveStringWithEndpoints(arr, "REGIONSINGLE");
            }

            public void Load_Single(string save) {
                string[] values = MyUtils.LoadStringWithEndpoints(save, "REGIONSINGLE");

                // The parsed ids are captured by the deferred delegate below rather than resolved
                // now.
                int[] ninjaArrIdArr = MyUtils.Load_Array(values[0], (value) => int.Parse(value), "#NINJASLOTARR#");

                LoadLinkReferences += delegate () {
                    // Loops over the existing slots, so the saved id array needs at least
                    // ninjaSlotArr.Length entries and the slots must already be built.
                    for (int i = 0; i < ninjaSlotArr.Length; i++) {
                        // Link references in this method. (Referencing external objects)
                        ninjaSlotArr[i].ninja = NinjaTycoon.Ninja.LoadId(ninjaArrIdArr[i]);
                    }
                };
            }
        }
    }
}
