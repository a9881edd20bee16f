using UnityEngine;

/// <summary>
/// Shows one goal's task in optional text fields and an icon, refreshing on goal updates, pauses
/// and game over.
/// </summary>
public class GoalListener : MonoBehaviour {

	private int _CurTask;					// Task ID for corresponding goal index

	public int _GoalIndex = 1;				// Specify the task to be displayed
	// Fields for automatically assigning the text, if the object exists
	public SpriteText _Title = null;
	public SpriteText _Description = null;
	public SpriteText _Percent = null;
	// There is some additional behavior for handling the icon, so the created object is stored
	public Transform _IconHolderTransform = null;
	private GameObject _IconPrefab = null;
	private GameObject _Icon = null;
	// Optionally display the percent when persistence is false
	public bool _DisplayNonPersistantPercent = false;
	public bool _DisplayZeroPercent = false;


	void OnEnable() {
		Messenger.AddListener( gameObject, "GoalsUpdated", OnGoalsUpdated );
		Messenger<bool>.AddListener( gameObject, "PauseWorld", OnPauseWorld );
		Messenger<float, int>.AddListener( gameObject, "GameOver", OnGameOver );
	}
	
	void OnDisable() {
		Messenger.RemoveListener( gameObject, "GoalsUpdated", OnGoalsUpdated );
		Messenger<bool>.RemoveListener( gameObject, "PauseWorld", OnPauseWorld );
		Messenger<float, int>.RemoveListener( gameObject, "GameOver", OnGameOver );
	}


	void Start() {
		UpdateTaskID();
		RefreshText();
	}


	// Asks the task listener system for the associated task ID
	void UpdateTaskID() {
		// Both values go by ref so a listener can write the task ID for _GoalIndex into _CurTask;
		// -1 means the goal has no task.
		Messenger<int, int>.BroadcastToAllListeners( "GetTaskByGoalIndex", ref _GoalIndex, ref _CurTask );
	}


	// This is what updates the text fields
	void RefreshText() {
		// With no task every field is blanked and the icon dropped, so a finished goal leaves
		// nothing stale behind.
		if( _CurTask == -1) {
			if( null != _Title )			_Title.Text = string.Empty;
			if( null != _Description )		_Description.Text = string.Empty;
			if( null != _Percent )			_Percent.Text = string.Empty;
			if( null != _Icon )				Destroy( _Icon );
			_Icon = null;
			_IconPrefab = null;
		} else {
			// Get the current data object, then assign fields accordingly
			TaskListener.STask data = new TaskListener.STask();
			Messenger<int, TaskListener.STask>.BroadcastToAllListeners( "GetTask", ref _CurTask, ref data );
			if( null != _Title && _Title.Text != data.name ) {
				_Title.Text = data.name;
			}
			if( null != _Description && _Description.Text != data.description ) {
				_Description.Text = data.description;
			}
			if( null != _Percent ) {		// Depending on persistence and truncation, the percentage might not be displayed
				string text = string.Empty;
				if( data.persist || _DisplayNonPersistantPercent ) {
					// The cast truncates: 99.9 shows "99%", and 0.6 becomes 0, which shows nothing
					// unless _DisplayZeroPercent is set.
					int percentValue = (int)data.progress;
					if( 0 != percentValue || _DisplayZeroPercent ) {
						text = percentValue.ToString() + "%";
					}
				}
				if( _Percent.Text != text ) {
					_Percent.Text = text;
				}
			}
			// Assigning icons is a bit more complex since destroying and assigning can only happen if the prefab changes
			if( null != _IconHolderTransform && _IconPrefab != data.iconPrefab ) {
				_IconPrefab = data.iconPrefab;
				if( null != _Icon ) {
					Destroy( _Icon );
					_Icon = null;
				}
				if( null != _IconPrefab ) {
					_Icon = Instantiate( _IconPrefab, _IconHolderTransform.position, _IconHolderTransform.rotation ) as GameObject;
					_Icon.transform.parent = _IconHolderTransform;
				}
			}
		}
	}


	// By testing the pause it is possible to see if the distance has probably been updated
	void OnGoalsUpdated() {
		UpdateTaskID();
		RefreshText();
	}
	void OnPauseWorld( ref bool pause ) {
		// Only pausing refreshes; resuming does not.
		if( pause ) RefreshText();
	}
	void OnGameOver( ref float distance, ref int nuts ) {
		// Invoked by name, so renaming OnGoalsUpdated silently stops this refresh.
		Invoke( "OnGoalsUpdated", 0.001f );	// The data may not actually be updated yet
	}
}
