// Stands in for Unity's UnityEngine.ScriptableObject: a data asset (loaded by Resources.Load).
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
