/*
 * Gives lazy, global access to a prefab that holds shared sprite and font references assigned on
 * the prefab.
 */
using UnityEngine;

public class GeneralAssets : MonoBehaviour {

    private static GeneralAssets _i;
    public static GeneralAssets i {
        get {
            // On first use, or once the instance is destroyed, the "GeneralAssets" prefab is
            // loaded from Resources and a new copy is instantiated.
            if (_i == null) _i = (Instantiate(Resources.Load("GeneralAssets")) as GameObject).GetComponent<GeneralAssets>();
            return _i;
        }
    }
    
    public Sprite  s_White;
    public Font  f_Curzon_Regular;
    public Font  f_NotoSans_Regular;
    public Font  f_NotoSans_Bold;
    public Font  f_Black_Castle_MF;

}
