/*
 * Runs an endless downhill scroller: the world stays around the player and every level object is
 * moved back along a tilted scroll direction each physics step. Awake builds the spawner pools,
 * wave lookup sets and scroll direction, then PrepopulateObjects fills the slope before play
 * starts. While unpaused, FixedUpdate advances distance, waves and speed periods, applies boost
 * and banking to a shared speed multiplier, spawns owls and wave-enabled spawnables, slides and
 * retires objects, scrolls the ground texture and recycles borders. Other components talk to it
 * only through Messenger events registered in OnEnable, which can pause the world, remove or
 * retune objects, start boosts and read the distance traveled.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelController : MonoBehaviour
{
	/// <summary>
	/// One kind of level object. Initialize must run before any spawn because it creates the pool
	/// that SpawnObjectAtDistance fetches from. Live objects are tracked in list until SlideObjects
	/// or OnRemoveLevelObject returns them to the pool.
	/// </summary>
	[System.Serializable]
	public class Spawnable
	{
        public string Name;

		public GameObject prefab;		// prefab to spawn
        /// <summary>
        /// Created in Initialize and preallocated with numToSpawnAtOnce objects, which is also the
        /// cap on live instances that CheckObjectSpawn enforces.
        /// </summary>
        [HideInInspector]
        public GameObjectPool assetPool;

		public int numToSpawnAtOnce;	// constraint
        /// <summary>
        /// CheckObjectSpawn spawns once the total distance traveled exceeds distanceAtLastSpawn by
        /// this amount, then rolls a new delta between the min and max.
        /// </summary>
        [HideInInspector]
        public float nextSpawnDistanceDelta;
        [HideInInspector]
        public float distanceAtLastSpawn;
        [HideInInspector]
		public float spawnCenterX;
		public float spawnDistance;				// z distance when spawning
		public float spawnDistanceDeltaMin;		// random between min and max, determined at the time of spawning
		public float spawnDistanceDeltaMax;
		public float spawnWidth;				// +/- from center
		public float spawnCenterRandomXMin;		// randomizing the initial spawn center per level, plus random offset per spawn
		public float spawnCenterRandomXMax;
		public float randomYRotation;			// total range, or disabled if close to zero
		public float randomXSpeedMin;			// randomized xSpeed
		public float randomXSpeedMax;
		public bool useGravity;

		public bool spawnAtPlayerHeight;
		public float spawnHeightOffsetMin;
		public float spawnHeightOffsetMax;

		/// <summary>
		/// Also sets when colliders turn on: SlideObjects enables them once z drops below the
		/// negated value, so with -10 colliders activate at z &lt; 10 and the object is retired
		/// below z = -10.
		/// </summary>
		[HideInInspector]
		public float removeDistance = -10f;		// z distance when to remove (relative to the player)

        /// <summary>
        /// When set, each spawn's x is offset from the previous spawn's x instead of from the fixed
        /// center, so successive objects drift sideways in a chain until the ±16 clamp resets the
        /// chain to zero.
        /// </summary>
        public bool SpawnInAPath = false;
        [HideInInspector]
        public float lastSpawnX;

        /// <summary>
        /// Per-object movement state read by SlideObjects each step: fallSpeed lowers y, xSpeed
        /// drifts x, and scrollSpeedMultiplier scales only this object's share of the scroll.
        /// </summary>
        public class Instance
		{
			public float fallSpeed;
            public float xSpeed;
			public Transform transform;
			public Collider[] colliders;
			public bool collidersEnabled;
			public float scrollSpeedMultiplier = 1f;
			
			/// <summary>
			/// Stores the flag even when colliders is null, so SlideObjects does not retry enabling
			/// an object without colliders.
			/// </summary>
			public void EnableColliders(bool enable)
			{
				collidersEnabled = enable;
				if(null != colliders)
				for(int i = 0; i < colliders.Length; ++i)
				{
					colliders[i].enabled = enable;
				}
			}
		}

		// current list of instances
		[HideInInspector]
		public Dictionary<GameObject, Instance> list = new Dictionary<GameObject, Instance>();

        /// <summary>
        /// The center x is rolled once here, so all spawns of this kind share it for the level,
        /// with spawnWidth adding per-spawn spread around it.
        /// </summary>
        public void Initialize()
        {
            assetPool = new GameObjectPool(prefab);
            assetPool.Preallocate(numToSpawnAtOnce);
            spawnCenterX = Random.Range(spawnCenterRandomXMin, spawnCenterRandomXMax);
            nextSpawnDistanceDelta = Random.Range(spawnDistanceDeltaMin, spawnDistanceDeltaMax);
        }
	}

	public Transform _playerTransform;
	/// <summary>
	/// Captured in Awake from the player's starting y and added to spawn height for spawnables with
	/// spawnAtPlayerHeight set.
	/// </summary>
	private float _playerSpawnHeight;
	public Spawnable[] _spawnables;
	public GameObject _owlPrefab;
	public float _spawnPrepopulateDistanceStart = 40f;

	public float _owlSpawnRate = 10f;
	public float _owlSpawnDistance = 40f;

	private float _owlTimeUntilSpawn;

	/// <summary>
	/// A stretch of the run, measured in scrolled distance, during which only the listed spawnable
	/// indices spawn; the ID -1 enables owls.
	/// </summary>
	[System.Serializable]
	public class Wave
	{
        public string Name;

		public float length;
		public int[] spawnableIDs;

		/// <summary>
		/// Filled from spawnableIDs in Awake so the per-step wave checks are set lookups;
		/// duplicates in the array collapse here.
		/// </summary>
		public HashSet<int> hashSpawnableIDs = new HashSet<int>();
	}
	public Wave[] _waveDefinitions;
	/// <summary>
	/// Wave index to jump back to after the last wave ends; Awake clamps it to the last valid
	/// index.
	/// </summary>
	public int _waveLoopbackPoint;
	private int _curWave = 0;

	private float _distanceIntoCurrentWave;

	private float _scrollSpeedMultiplier = 1f;			// external multiplier controlled by powerups
	public float _initialScrollSpeed = 12f;
	public float _scrollSpeedIncrementPerPeriod = 2f;
	public float _scrollSpeedDragFactorMaxDelta = 0.5f;	// max delta to the scroll speed we can have due to dragging a finger to one side of the screen
	public float _periodLength = 30f;

	private int _curPeriod = 1;
	private float _scrollSpeed;
	private float _timeSinceLastPeriodChange = 0f;

	[System.Serializable]
	public class Border
	{
		public GameObject prefab;
		public bool rotateWithGround;
		/// <summary>
		/// Taken from the prefab's own y position in PrepopulateObjects and reused whenever a
		/// border piece is recycled to the far end.
		/// </summary>
		[HideInInspector]
		public float spawnHeightOffset;
		public float spawnSeparation = 8f;					// separation vertical, in z distance
		public float spawnDistance = 100f;					// z distance when spawning
		public float spawnSideDistance = 22f;				// x distance when spawning
		public float spawnRandomizationX = 4f;				// bidirectional +/- 4.0 units
		public float spawnRandomizationY = 2f;				// bidirectional +/- 2.0 units
		/// <summary>
		/// PrepopulateObjects overwrites this with the distance one separation past the last piece
		/// spawned, keeping spacing even when pieces wrap.
		/// </summary>
		public float removeDistance = -10f;					// z distance when to remove (relative to the player)
		[HideInInspector]
		public Dictionary<GameObject, Transform> list = new Dictionary<GameObject, Transform>();
	}
	public Border[] _borders;

	public float _introObjectRemoveDistance = -10f;			// z distance when to remove (relative to the player)
	public GameObject[] _introObjects;						// list of intro objects, sliding down the hill
	/// <summary>
	/// Holds the scene's intro objects and any object handed over by OnOwlDash; these are not
	/// respawned.
	/// </summary>
	private Dictionary<GameObject, Spawnable.Instance> _introObjectList = new Dictionary<GameObject, Spawnable.Instance>();
	/// <summary>
	/// Never assigned here, so SlideObjects destroys intro and dashing objects once they pass the
	/// remove distance rather than pooling them.
	/// </summary>
	private GameObjectPool _introObjectPool;

	public float _scrollAngle = 10f;			// degrees
	private Vector3 _scrollDirection = Vector3.zero;

	private bool _paused = true;

	private float _distanceTraveled = 0f;

	private MeshRenderer _meshRenderer;
	private Vector2 _groundTextureOffset = Vector2.zero;
	/// <summary>
	/// Converts scrolled world distance into texture offset units so the ground texture moves in
	/// step with the objects.
	/// </summary>
	private float _slidingGroundScalar = 0f;
	
	private int _screenSleepTimeout;

	/// <summary>
	/// Boost state set by OnBoost and consumed by ProcessBoost; _boostTimeRamp is the length of the
	/// smooth ramp at each end of a boost.
	/// </summary>
	private float _boostTimeRemaining = 0f;
	private float _boostTimeDuration = 0f;
	private float _boostTimeRamp = 0.25f;
	private float _boostAmount = 3f;

	void Awake()
	{
        // Pools must exist before PrepopulateObjects below fetches from them.
        for (int i = 0; i < _spawnables.Length; ++i)
        {
            if (_spawnables[i] != null)
            {
                _spawnables[i].Initialize();
            }
        }

        // first setup intro objects
        for (int i = 0; i < _introObjects.Length; ++i)
		{
			if(null == _introObjects[i]) continue;

			Spawnable.Instance si = new Spawnable.Instance();
			si.fallSpeed = 0f;
            si.xSpeed = 0f;
			si.scrollSpeedMultiplier = 1f;
			si.transform = _introObjects[i].transform;
			si.colliders = _introObjects[i].GetComponentsInChildren<Collider>();
			si.EnableColliders(false);
			_introObjectList.Add(_introObjects[i], si);
		}
		// Intro objects are from here on reached only through _introObjectList.
		_introObjects = null;

		for(int w = 0; w < _waveDefinitions.Length; ++w)
		{
			for(int s = 0; s < _waveDefinitions[w].spawnableIDs.Length; ++s)
			{
				_waveDefinitions[w].hashSpawnableIDs.Add(_waveDefinitions[w].spawnableIDs[s]);
			}
		}

		// get the player global Y position, if applicable
		if(null != _playerTransform)
		{
			_playerSpawnHeight = _playerTransform.position.y;
		}

		_meshRenderer = GetComponent<MeshRenderer>();

		_scrollSpeed = _initialScrollSpeed;
		_timeSinceLastPeriodChange = 0f;
		
		_owlTimeUntilSpawn = _owlSpawnRate;
		// Keeps the loop-back index inside the array so wrapping in FixedUpdate never indexes past
		// the end.
		_waveLoopbackPoint = Mathf.Min(_waveLoopbackPoint, _waveDefinitions.Length-1);

		// The original value is saved so OnPauseWorld can restore it whenever the world pauses.
		_screenSleepTimeout = Screen.sleepTimeout;
		Screen.sleepTimeout = 0;
		float groundHeight = 200f;
		// Reads the material's current texture tiling, so the ground material must have a _MainTex
		// property.
		_slidingGroundScalar = _meshRenderer.material.GetTextureScale("_MainTex").y / groundHeight;

		// convert angle to radians
		float radianAngle = _scrollAngle / 180f * Mathf.PI;
		// For the default 10 degrees the direction is (0, -0.174, 0.985): moving forward along it
		// goes down the slope, and objects slide back up it toward and past the player.
		float sinAngle = Mathf.Sin(radianAngle);
		float cosAngle = Mathf.Cos(radianAngle);
		_scrollDirection.y = -sinAngle;
		_scrollDirection.z = cosAngle;
		// Tilts this object's ground mesh by the same angle so it lines up with the scroll
		// direction.
		transform.rotation = Quaternion.AngleAxis(_scrollAngle, Vector3.right);

		// Must run after _scrollDirection is set, since every prepopulated position is computed
		// from it.
		PrepopulateObjects();
	}

	private void PrepopulateObjects()
	{
		for(int i = 0; i < _borders.Length; ++i)
		{
			Border b = _borders[i];

			if (null != b.prefab)
			{
				b.spawnHeightOffset = b.prefab.transform.position.y;
				float distance = b.spawnDistance;
				// With the defaults, pairs spawn at distances 100, 92, ... down to -4 (14 pairs),
				// and the loop exits with distance at -12.
				for (; distance > b.removeDistance; distance -= b.spawnSeparation)
				{
					Vector3 spawnPos = new Vector3(b.spawnSideDistance, distance * _scrollDirection.y + b.spawnHeightOffset, distance * _scrollDirection.z);
					spawnPos.x += Random.Range(-b.spawnRandomizationX, b.spawnRandomizationX);
					spawnPos.y += Random.Range(-b.spawnRandomizationY, b.spawnRandomizationY);
					Quaternion rot;
					if (b.rotateWithGround)
					{
						rot = Quaternion.AngleAxis(_scrollAngle, Vector3.right);
					}
					else
					{
						rot = Quaternion.identity;
					}
					GameObject go = GameObject.Instantiate(b.prefab, spawnPos, rot) as GameObject;
					b.list.Add(go, go.transform);

					// The opposite-side copy is mirrored by negating its x scale so both sides
					// face the track.
					spawnPos = new Vector3(-b.spawnSideDistance, distance * _scrollDirection.y + b.spawnHeightOffset, distance * _scrollDirection.z);
					spawnPos.x += Random.Range(-b.spawnRandomizationX, b.spawnRandomizationX);
					spawnPos.y += Random.Range(-b.spawnRandomizationY, b.spawnRandomizationY);
					GameObject go2 = GameObject.Instantiate(b.prefab, spawnPos, rot) as GameObject;
					Transform t = go2.transform;
					Vector3 localScale = t.localScale;
					localScale.x = -localScale.x;
					t.localScale = localScale;
					b.list.Add(go2, t);
				}
				// Later wrap-around in SlideBorders uses this value, so the distance from wrap
				// point to spawn point equals a whole number of separations.
				b.removeDistance = distance;
			}
		}

        for(int i = 0; i < _spawnables.Length; ++i)
        {
            // Uses the first wave, since _curWave is still 0 during Awake.
            if (!IsSpawnableValidForCurrentWave(i)) continue;

            Spawnable s = _spawnables[i];
            if (s != null)
            {
                // Starts one random delta short of the normal spawn distance and fills toward the
                // player, stopping at _spawnPrepopulateDistanceStart or at the per-kind cap.
                float distance = s.spawnDistance - Random.Range(s.spawnDistanceDeltaMin, s.spawnDistanceDeltaMax);
                for (int j = 0; distance > _spawnPrepopulateDistanceStart && j < s.numToSpawnAtOnce; ++j)
                {
                    SpawnObjectAtDistance(ref s, distance);
                    distance -= Random.Range(s.spawnDistanceDeltaMin, s.spawnDistanceDeltaMax);
                }
                // _distanceTraveled is still zero here, so the first regular spawn waits a fresh
                // random delta from the start of the run.
                s.distanceAtLastSpawn = 0f;
                s.nextSpawnDistanceDelta = Random.Range(s.spawnDistanceDeltaMin, s.spawnDistanceDeltaMax);
            }
        }

        // Every listener, including the player, starts paused until some other component
        // broadcasts PauseWorld with false.
        bool pauseWorld = true;
		Messenger<bool>.BroadcastToAllListeners("PauseWorld", ref pauseWorld);
	}

	void OnEnable()
	{
		Messenger<float>.AddListener(this.gameObject, "GetDistanceTraveled", OnGetDistanceTraveled);
		Messenger<bool>.AddListener(this.gameObject, "PauseWorld", OnPauseWorld);
		Messenger<GameObject>.AddListener(this.gameObject, "RemoveLevelObject", OnRemoveLevelObject);
		Messenger<GameObject, float>.AddListener(this.gameObject, "SetLevelObjectScrollSpeed", OnSetLevelObjectScrollSpeed);
		Messenger<GameObject, float>.AddListener(this.gameObject, "SetLevelObjectFallSpeed", OnSetLevelObjectFallSpeed);
		Messenger<GameObject, float>.AddListener(this.gameObject, "OwlDash", OnOwlDash);
		Messenger<float, float>.AddListener(this.gameObject, "Boost", OnBoost);
	}

	void OnDisable()
	{
		Messenger<float>.RemoveListener(this.gameObject, "GetDistanceTraveled", OnGetDistanceTraveled);
		Messenger<bool>.RemoveListener(this.gameObject, "PauseWorld", OnPauseWorld);
		Messenger<GameObject>.RemoveListener(this.gameObject, "RemoveLevelObject", OnRemoveLevelObject);
		Messenger<GameObject, float>.RemoveListener(this.gameObject, "SetLevelObjectScrollSpeed", OnSetLevelObjectScrollSpeed);
		Messenger<GameObject, float>.RemoveListener(this.gameObject, "SetLevelObjectFallSpeed", OnSetLevelObjectFallSpeed);
		Messenger<GameObject, float>.RemoveListener(this.gameObject, "OwlDash", OnOwlDash);
		Messenger<float, float>.RemoveListener(this.gameObject, "Boost", OnBoost);
	}

	/// <summary>
	/// Only acts on a real change; resuming sets the screen sleep timeout to 0 and pausing restores
	/// the value saved in Awake.
	/// </summary>
	void OnPauseWorld(ref bool pauseWorld)
	{
		if(_paused != pauseWorld)
		{
			_paused = pauseWorld;
			if(!_paused)
			{
				Screen.sleepTimeout = 0;
			}
			else
			{
				Screen.sleepTimeout = _screenSleepTimeout;
			}
		}
	}

	/// <summary>
	/// Searches the spawnable lists in order and returns the object to the first pool that held it;
	/// objects not found in any list are left untouched.
	/// </summary>
	void OnRemoveLevelObject(ref GameObject obj)
	{
		for(int t = 0; t < _spawnables.Length; ++t)
		{
			Spawnable spawnable = _spawnables[t];
			if(spawnable != null)
			{
				bool result = spawnable.list.Remove(obj);
				if(result)
				{
					spawnable.assetPool.Return(obj);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets the per-object multiplier that SlideObjects applies on top of the global scroll speed;
	/// only pooled spawnables are searched.
	/// </summary>
	void OnSetLevelObjectScrollSpeed(ref GameObject obj, ref float speed)
	{
		for(int t = 0; t < _spawnables.Length; ++t)
		{
			Spawnable spawnable = _spawnables[t];
			Spawnable.Instance instance;
			if(spawnable != null && spawnable.list.TryGetValue(obj, out instance))
			{
				instance.scrollSpeedMultiplier = speed;
				break;
			}
		}
	}

	void OnSetLevelObjectFallSpeed(ref GameObject obj, ref float speed)
	{
		for(int t = 0; t < _spawnables.Length; ++t)
		{
			Spawnable spawnable = _spawnables[t];
			Spawnable.Instance instance;
			if(spawnable != null && spawnable.list.TryGetValue(obj, out instance))
			{
				instance.fallSpeed = speed;
				break;
			}
		}
	}

	void FixedUpdate()
	{
		// when paused, don't process
		if(_paused)
			return;

		// Everything that moves this step uses the same speed times the boost and banking
		// multiplier, so distances and positions stay in agreement.
		float distanceTraveled = Time.fixedDeltaTime * _scrollSpeed * _scrollSpeedMultiplier;
		_distanceTraveled += distanceTraveled;
		_distanceIntoCurrentWave += distanceTraveled;

		// The leftover distance beyond the wave length is discarded when a new wave starts, and
		// past the last wave play resumes at _waveLoopbackPoint.
		if (_waveDefinitions != null && _waveDefinitions.Length > _curWave && _distanceIntoCurrentWave > _waveDefinitions[_curWave].length)
		{
			_distanceIntoCurrentWave = 0f;
			_curWave++;
			if (_curWave >= _waveDefinitions.Length)
			{
				_curWave = _waveLoopbackPoint;	// loop back
			}
		}

		// Period time runs faster under boost, so speed rises sooner while boosted; subtracting
		// the period rather than zeroing keeps the overshoot.
		_timeSinceLastPeriodChange += Time.fixedDeltaTime * _scrollSpeedMultiplier;
		if (_timeSinceLastPeriodChange > _periodLength)
		{
			_timeSinceLastPeriodChange -= _periodLength;
			// Fall speeds are rescaled before _scrollSpeed changes because the old speed is needed
			// as the ratio's base.
			UpdateObjectFallSpeeds(_scrollSpeed * _scrollSpeedMultiplier, (_scrollSpeed + _scrollSpeedIncrementPerPeriod) * _scrollSpeedMultiplier);	
			_scrollSpeed += _scrollSpeedIncrementPerPeriod;
			_curPeriod++;
		}

		// The multiplier is updated here, before any sliding, so this step's movement already
		// reflects boost and banking.
		ProcessBoost();

		ProcessOwls();

		// iterate over the spawnable definitions
		for(int t = 0; t < _spawnables.Length; ++t)
		{
			Spawnable s = _spawnables[t];
			if(s != null)
			{
				// spawn
				if (IsSpawnableValidForCurrentWave(t))
				{
					CheckObjectSpawn(ref s);
				}

				// slide
				SlideObjects(ref s.list, ref s.removeDistance, ref s.assetPool);
			}
		}

		// Slide intro objects
		if(_introObjectList.Count > 0)
		{
			// Intro and dashing objects slide with the same rules but ignore waves and never
			// respawn.
			SlideObjects(ref _introObjectList, ref _introObjectRemoveDistance, ref _introObjectPool);
		}

		// The offset decreases each step by the scrolled distance times the scalar, keeping the
		// ground texture moving with the level.
		_groundTextureOffset.y -= _slidingGroundScalar * Time.fixedDeltaTime * _scrollSpeed * _scrollSpeedMultiplier;
		_meshRenderer.material.SetTextureOffset("_MainTex", _groundTextureOffset);

		// Borders move last and are recycled in place rather than removed.
		SlideBorders();
	}

	/// <summary>
	/// With no waves defined, or an out-of-range index, every spawnable is allowed.
	/// </summary>
	bool IsSpawnableValidForCurrentWave(int spawnableIndex)
	{
		if(_waveDefinitions == null || _curWave >= _waveDefinitions.Length)
			return true;

		return _waveDefinitions[_curWave].hashSpawnableIDs.Contains(spawnableIndex);
	}

	/// <summary>
	/// Owls use the reserved ID -1 in a wave's ID list instead of a spawnable index.
	/// </summary>
	bool IsOwlValidForCurrentWave()
	{
		if (_waveDefinitions == null || _curWave >= _waveDefinitions.Length)
			return true;

		return _waveDefinitions[_curWave].hashSpawnableIDs.Contains(-1);
	}

	void SpawnObjectAtDistance(ref Spawnable s, float spawnDistance)
	{
		Spawnable.Instance instance = new Spawnable.Instance();

		// The random height above the slope doubles as the distance a gravity object must fall
		// before it reaches the player.
		float heightToFall = Random.Range(s.spawnHeightOffsetMin, s.spawnHeightOffsetMax);

		if (s.useGravity)
		{
			// Fall speed is computed from the offset alone, before the player height is added, so
			// it covers only the drop to the player's level.
			instance.fallSpeed = CalculateObjectFallSpeed(spawnDistance, heightToFall);
		}
		else
		{
			instance.fallSpeed = 0f;
		}

		if (s.spawnAtPlayerHeight)
		{
			heightToFall += _playerSpawnHeight;
		}

		instance.xSpeed = Random.Range(s.randomXSpeedMin, s.randomXSpeedMax);

		// Positions the object spawnDistance along the slope, spreads it by ±spawnWidth around the
		// shared center and lifts it by the rolled height.
		Vector3 position = spawnDistance * _scrollDirection + Vector3.right * Random.Range(-s.spawnWidth, s.spawnWidth) + Vector3.up * heightToFall;
		position.x += s.spawnCenterX;

        if(s.SpawnInAPath)
        {
            position.x += s.lastSpawnX;
            s.lastSpawnX = position.x;
        }

        // Any spawn outside x = ±16 is pinned to the edge, and the path chain restarts from zero.
        if(position.x < -16f)
        {
            position.x = -16f;
            s.lastSpawnX = 0.0f;
        }
        else if(position.x > 16f)
        {
            position.x = 16f;
            s.lastSpawnX = 0.0f;
        }

        GameObject go = s.assetPool.Fetch(position, Quaternion.identity);
		instance.transform = go.transform;

		// randomYRotation is a total range, so 90 gives a random yaw between -45 and 45 degrees;
		// values at or below float.Epsilon skip it.
		if(s.randomYRotation > float.Epsilon)
			instance.transform.Rotate(0f, Random.Range(-s.randomYRotation * 0.5f, s.randomYRotation * 0.5f), 0f);

		instance.colliders = go.GetComponentsInChildren<Collider>();
		// Colliders stay off until SlideObjects sees the object come within range of the player.
		instance.EnableColliders(false);
		s.list.Add(go, instance);
	}

	void CheckObjectSpawn(ref Spawnable s)
	{
		// Spawns at most one object per step and only while below the cap; for example with a
		// delta of 15, traveling from 100 to 115.2 since the last spawn triggers one.
		if(s.list.Count < s.numToSpawnAtOnce && (_distanceTraveled - s.distanceAtLastSpawn) > s.nextSpawnDistanceDelta)
		{
			SpawnObjectAtDistance(ref s, s.spawnDistance);
			s.distanceAtLastSpawn = _distanceTraveled;
			s.nextSpawnDistanceDelta = Random.Range(s.spawnDistanceDeltaMin, s.spawnDistanceDeltaMax);
		}
	}

	/// <summary>
	/// Moves every tracked object by one physics step and retires those that moved behind
	/// removeDistance or were destroyed elsewhere. Removal is deferred to a second list because a
	/// Dictionary cannot be changed while it is being enumerated.
	/// </summary>
	void SlideObjects(ref Dictionary<GameObject, Spawnable.Instance> list, ref float removeDistance, ref GameObjectPool assetPool)
	{
		List<GameObject> removeList = null;
		foreach(KeyValuePair<GameObject, Spawnable.Instance> item in list)
		{
			bool remove = true;

			GameObject go = item.Key;
			Spawnable.Instance instance = item.Value;

			if(null != go)
			{
				Vector3 position = instance.transform.position;
                // Scroll moves the object back along the slope at its own multiplier, fall lowers
                // y and xSpeed drifts it sideways.
                position -= Time.fixedDeltaTime * _scrollDirection * _scrollSpeed * _scrollSpeedMultiplier * instance.scrollSpeedMultiplier;
                position.y -= Time.fixedDeltaTime * instance.fallSpeed;
                position.x += Time.fixedDeltaTime * instance.xSpeed;
				instance.transform.position = position;

				// An object stays while ahead of removeDistance; its colliders turn on once, on
				// entering the mirrored zone in front of the player.
				if(position.z > removeDistance)
				{
					remove = false;

					// enable colliders once the object gets close to the player
					if(false == instance.collidersEnabled && position.z < -removeDistance)
					{
						// enable colliders
						instance.EnableColliders(true);
					}
				}
			}

			// Destroyed objects have a null key under Unity's comparison and are removed from the
			// list here too.
			if(remove)
			{
				if(null == removeList)
					removeList = new List<GameObject>();
				
				removeList.Add(go);
			}
		}
		if(null != removeList)
		{
			foreach(GameObject go in removeList)
			{
				list.Remove(go);
				if(null != go)
				{
					// Pooled objects are returned for reuse; with no pool, as for intro objects,
					// they are destroyed.
					if(assetPool != null)
					{
						assetPool.Return(go);
					}
					else
					{
						Destroy(go);
					}
				}
			}
		}
	}

	void SlideBorders()
	{
		for(int i = 0; i < _borders.Length; ++i)
		{
			Border b = _borders[i];
			foreach(KeyValuePair<GameObject, Transform> item in b.list)
			{
				Transform t = item.Value;

				Vector3 position = t.position;
				position -= Time.fixedDeltaTime * _scrollDirection * _scrollSpeed * _scrollSpeedMultiplier;
				// A piece past the remove distance is moved back to the far spawn distance with
				// fresh randomization, so the border count never changes.
				if (position.z < b.removeDistance)
				{
					// The sign of x decides the side, so left and right pieces keep their sides
					// across recycling.
					position.x = (position.x < 0f)? -b.spawnSideDistance : b.spawnSideDistance;
					position.x += Random.Range(-b.spawnRandomizationX, b.spawnRandomizationX);
					position.y = b.spawnDistance * _scrollDirection.y + b.spawnHeightOffset;
					position.y += Random.Range(-b.spawnRandomizationY, b.spawnRandomizationY);
					position.z = b.spawnDistance * _scrollDirection.z;
				}
				t.position = position;
			}
		}
	}

    void OnGetDistanceTraveled(ref float DistanceTraveled)
	{
		// The handler writes through the ref parameter, so the broadcaster's variable receives the
		// running total.
		DistanceTraveled = _distanceTraveled;
	}

	float CalculateObjectFallSpeed(float spawnDistance, float heightToFall)
	{
		// Chosen so the object drops heightToFall in the time it takes to scroll spawnDistance: at
		// speed 12, height 6 and distance 60 it falls 1.2 units per second, landing after 5
		// seconds.
		return _scrollSpeed * _scrollSpeedMultiplier * heightToFall / spawnDistance;
	}

	void UpdateObjectFallSpeeds(float prevScrollSpeed, float newScrollSpeed)
	{
		// Rescales existing fall speeds by the ratio of new to old speed, e.g. 12 to 14 gives
		// about 1.167, so falling objects still land where the formula intended; a near-zero old
		// speed uses the new speed directly.
		float factor = (prevScrollSpeed > float.Epsilon)? newScrollSpeed / prevScrollSpeed : newScrollSpeed;
		for(int t = 0; t < _spawnables.Length; ++t)
		{
			Spawnable s = _spawnables[t];
			if(s != null && s.useGravity)
			{
				foreach(KeyValuePair<GameObject, Spawnable.Instance> item in s.list)
				{
					item.Value.fallSpeed *= factor;
				}
			}
		}
	}

	void ProcessOwls()
	{
		// The countdown keeps running while owls are disallowed, so the first allowed step after
		// it expires spawns one immediately.
		_owlTimeUntilSpawn -= Time.fixedDeltaTime;
		if(_owlTimeUntilSpawn < 0f && IsOwlValidForCurrentWave())
		{
			// spawn in front of player
			_owlTimeUntilSpawn = _owlSpawnRate;
			
			Vector3 playerPosition = Vector3.zero;
			// Listeners fill in the player position through the ref; it stays at zero if nobody
			// answers.
			Messenger<Vector3>.BroadcastToAllListeners("GetPlayerPosition", ref playerPosition);

			// The owl is placed ahead along the slope at the player's x and y offset; it is
			// instantiated, not pooled, and not tracked by this controller.
			GameObject.Instantiate(_owlPrefab, _scrollDirection * _owlSpawnDistance + Vector3.right * playerPosition.x + Vector3.up * playerPosition.y, Quaternion.identity);
		}
	}

	void OnOwlDash(ref GameObject obj, ref float speed)
	{
		if(null != obj)
		{
			// Hands an external object to the intro list so it slides at its own multiplier and is
			// destroyed past the intro remove distance.
			Spawnable.Instance instance = new Spawnable.Instance();
			instance.fallSpeed = 0f;
			instance.scrollSpeedMultiplier = speed;
			instance.transform = obj.transform;
			instance.colliders = obj.GetComponentsInChildren<Collider>();
			instance.EnableColliders(false);
			// Dictionary.Add throws if the same object is handed over twice.
			_introObjectList.Add(obj, instance);
		}
	}

	void ProcessBoost()
	{
		float boostEffect = 1f;

		// With the default 0.25 s ramp, the effect eases from 1 up to _boostAmount over the first
		// 0.25 s of a boost, holds, then eases back down over the last 0.25 s before reset.
		if(_boostTimeRemaining > float.Epsilon)
		{
			this._boostTimeRemaining -= Time.fixedDeltaTime;
			if(_boostTimeRemaining <= float.Epsilon)
			{
				_boostTimeRemaining = _boostTimeDuration = 0f;
				boostEffect = 1f;
			}
			else if(_boostTimeRemaining <= _boostTimeRamp)
			{
				boostEffect = Mathf.SmoothStep(_boostAmount, 1f, 1f - (_boostTimeRemaining / _boostTimeRamp));
			}
			else if((_boostTimeDuration - _boostTimeRemaining) <= _boostTimeRamp)
			{
				boostEffect = Mathf.SmoothStep(1f, _boostAmount, ((_boostTimeDuration - _boostTimeRemaining) / _boostTimeRamp));
			}
			else
			{
				boostEffect = _boostAmount;
			}
		}

		// add speed penalty for larger banking angles
		float bankingNormalized = 0f;
		// Banking always subtracts from the multiplier: a normalized bank of 0.6 with a max delta
		// of 0.5 turns 1.0 into 0.7.
		Messenger<float>.BroadcastToAllListeners("GetBankingNormalized", ref bankingNormalized);
		float speedPenalty = Mathf.Abs(bankingNormalized * _scrollSpeedDragFactorMaxDelta);

		boostEffect -= speedPenalty;

		// Falling objects are rescaled only when the multiplier actually changes, and before it is
		// stored, so the old value is the ratio's base.
		if(!Utilities.AreFloatsEqual(_scrollSpeedMultiplier, boostEffect))
		{
			UpdateObjectFallSpeeds(_scrollSpeed * _scrollSpeedMultiplier, _scrollSpeed * boostEffect);
			_scrollSpeedMultiplier = boostEffect;
		}
	}

	void OnBoost(ref float amount, ref float duration)
	{
		// A new boost replaces any boost in progress and restarts its ramp from the beginning.
		this._boostTimeRemaining = this._boostTimeDuration = duration;
		this._boostAmount = amount;
	}
}
