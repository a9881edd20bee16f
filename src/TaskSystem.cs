using UnityEngine;

/// <summary>
/// Copies the components of a shared task prefab onto this object at load, so every scene carrying
/// a TaskSystem gets the same task set.
/// </summary>
public class TaskSystem : MonoBehaviour
{
	public GameObject m_TasksPrefab;
	
	public static bool	s_Enabled = true;
	public static void EnableTasks( bool Enabled ) { s_Enabled = Enabled; }
	
	public void Awake()
	{
		// Skipped when a TaskListener is already present, so the copy runs at most once per object
		// and tasks are not doubled.
		if ( null != m_TasksPrefab && null == gameObject.GetComponent<TaskListener>() )
		{
			// Copy all the on-load, common tasks to our game object
			MonoBehaviour[] TaskComponents = m_TasksPrefab.GetComponents<MonoBehaviour>();
			foreach ( MonoBehaviour Component in TaskComponents )
			{
				UnityEngine.Component NewComponent = gameObject.AddComponent( Component.GetType() );
				// Only public fields are copied, so private state in the prefab components starts
				// at its default on the new component.
				System.Reflection.FieldInfo[] MemberInfos = Component.GetType().GetFields();
				foreach ( System.Reflection.FieldInfo MemberInfo in MemberInfos )
				{
					MemberInfo.SetValue( NewComponent, MemberInfo.GetValue( Component ) );
				}
				// AddComponent ran OnEnable before the fields were set, so it runs again with them
				((Behaviour)NewComponent).enabled = false;
				((Behaviour)NewComponent).enabled = true;
			}
		}
	}
}
