using UnityEngine;


/*
 * Single instance of a QuadrantSystem
 * */
public class QuadrantSystemSingle<TSingleObject>  {

    /// <summary>
    /// QuadrantSystem subscribes to this for each cell it creates and passes it on through
    /// OnAnySingleObjectChanged.
    /// </summary>
    public event System.EventHandler OnObjectChanged;

    protected int x;
    protected int y;
    public Vector3 minXY;
    public Vector3 maxXY;
    protected TSingleObject obj;

    protected bool valid;


    // Method for child classes to override
    public virtual void CleanUp() {
        // to be replaced by child classes
    }
    // Reset the object to blank
    public void Clear() {
        // Unlike RemoveObject, this raises no OnObjectChanged, so listeners are not told.
        obj = default(TSingleObject);
    }

    // Make sure that this only gets called once, and by the class that created it!
    public void Setup(int x, int y, Vector3 minXY, Vector3 maxXY) {
        this.x = x;
        this.y = y;
        this.minXY = minXY;
        this.maxXY = maxXY;
        // Every cell starts valid; Start runs last so an override sees x, y and bounds already
        // set.
        valid = true;
        Start();
    }

    // Method for child classes to override
    public virtual void Start() {
        // to be replaced by child classes
    }

    public Vector3 GetCenterPosition() {
        return minXY + ((maxXY - minXY) / 2f);
    }

    public int GetX() {
        return x;
    }

    public int GetY() {
        return y;
    }

    public MyUtils.PosXY_Int GetPosXY() {
        return new MyUtils.PosXY_Int(x, y);
    }

    public virtual bool CanAddObject() {
        return true;
    }

    public virtual void AddObject(TSingleObject obj) {
        // An existing object is only logged and is then overwritten.
        if (this.obj != null) Debug.LogError($"Already has an object here! Replace intended? [{x}, {y}] {this.obj} -> {obj}");
        this.obj = obj;
        // Fire event that object has changed
        if (OnObjectChanged != null) OnObjectChanged(this, System.EventArgs.Empty);
    }
    public virtual void RemoveObject() {
        obj = default(TSingleObject);
        // Fire event that object has changed
        if (OnObjectChanged != null) OnObjectChanged(this, System.EventArgs.Empty);
    }
    public TSingleObject GetObject() {
        return obj;
    }

    public bool IsEmpty() {
        // For a value-type TSingleObject this is never true, so such cells never count as empty.
        return obj == null;
    }

    public bool IsValidAndEmpty() {
        return IsValid() && IsEmpty();
    }

    public bool IsValid() {
        return valid;
    }
    public void SetValid(bool set) {
        valid = set;
    }


    public void Debug_DrawQuadrant(Color color) {

        Debug_DrawQuadrant(color, 0f);
    }

    public void Debug_DrawQuadrant(float timer) {
        Debug_DrawQuadrant(Color.green, timer);
    }

    public void Debug_DrawQuadrant(Color color, float timer) {
        // Inset by 0.2 world units so the outlines of neighbouring cells do not overlap; a cell
        // smaller than 0.4 gets a flipped outline.
        Vector3 maxXYMOD = maxXY; maxXYMOD.x -= .2f; maxXYMOD.y -= .2f;
        Vector3 minXYMOD = minXY; minXYMOD.x += .2f; minXYMOD.y += .2f;

        Debug.DrawLine(new Vector3(minXYMOD.x, minXYMOD.y), new Vector3(maxXYMOD.x, minXYMOD.y), color, timer);
        Debug.DrawLine(new Vector3(minXYMOD.x, minXYMOD.y), new Vector3(minXYMOD.x, maxXYMOD.y), color, timer);
        Debug.DrawLine(new Vector3(minXYMOD.x, maxXYMOD.y), new Vector3(maxXYMOD.x, maxXYMOD.y), color, timer);
        Debug.DrawLine(new Vector3(maxXYMOD.x, minXYMOD.y), new Vector3(maxXYMOD.x, maxXYMOD.y), color, timer);
    }

    public string ToStringXY() {
        return "[" + x + "," + y + "]";
    }

}
