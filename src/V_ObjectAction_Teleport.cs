/// <summary>
/// Wraps a V_ITeleport built from the walker's TeleportTo and GetPosition, and Teleport forwards a
/// target position to it.
/// </summary>
public class V_ObjectAction_Teleport {
	

	private V_Object parentObject;
	private V_IObjectWalker objectWalker;
	
	private V_ITeleport teleport;
	
	public V_ObjectAction_Teleport(V_Object parentObject, V_IObjectWalker objectWalker) {
		this.parentObject = parentObject;
		this.objectWalker = objectWalker;
		teleport = new V_ITeleport_Class(objectWalker.TeleportTo, objectWalker.GetPosition);
	}

	public void Teleport(UnityEngine.Vector3 position) {
		teleport.Teleport(position);
	}


}
