/// <summary>
/// Container pairing a variable-name editor with a default-value editor; it sets no accessors of
/// its own.
/// </summary>
public class ParamInfo_VarVal : ParamInfo {

    public ParamInfo paramInfoVar;
    public ParamInfo paramInfoVal;

    public ParamInfo_VarVal() {
        type = Type.VarVal;
    }
}
