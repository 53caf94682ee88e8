/// <summary>
/// Editor descriptor for choosing a variable by name, limited to validVariableTypeArr. SetVal
/// forwards strings and also null, so a name can be unset; other types are ignored.
/// </summary>
public class ParamInfo_VariableName : ParamInfo {

    public System.Func<string> GetValFunc;
    public System.Action<string> SetValFunc;

    public VariableObject.Type[] validVariableTypeArr;

    public ParamInfo_VariableName() {
        type = Type.VariableName;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is string) {
            SetValFunc((string)newVal);
        }
        else if (newVal == null) {
            SetValFunc(null);
        }
    }
}
