/// <summary>
/// Editor descriptor for text that carries validDictionary and maxChars, which SetVal does not
/// check; SetVal forwards strings only, ignoring null and other types.
/// </summary>
public class ParamInfo_String : ParamInfo {

    public System.Func<string> GetValFunc;
    public System.Action<string> SetValFunc;

    public string validDictionary;
    public int maxChars;

    public ParamInfo_String() {
        type = Type.String;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is string)
            SetValFunc((string)newVal);
    }
}
