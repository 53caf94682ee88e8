/*
 * Holds a shared list of machine objects, which Init replaces with an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GymTycoon {
    public static class GymTycoonHandler {

        public static List<V_Object> machineList;

        public static void Init() {
            machineList = new List<V_Object>();
        }

    }
}
