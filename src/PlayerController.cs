/*
 * Steers the player sideways from touch, tilt, mouse or keyboard input, and shows that motion as
 * body roll and additive banking animations. Awake finds the components, places the player at the
 * spawn point and sets up animation layers. OnEnable holds the level-start run clip on its first
 * frame and subscribes to messenger events. A GoodiesReady message starts the intro: the world
 * unpauses partway through, and IntroComplete later clears _intro. FixedUpdate moves the player
 * only while neither _intro nor _paused is set: it turns input into HorzAxis, smooths it, eases
 * _velocity.x toward it, moves the CharacterController, then updates rotation and banking clips
 * from that velocity.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {
    public float _sidewaysSpeed = 8;
    public float _maxBankAngle = 20;
    public float _acceleration = 10;
    public float _deceleration = 10;
    public float _movementWidth = 15;
    public float _horizontalInputSmoothing = 3;
    public bool _touchModeEnabled = true;
    /// <summary>
    /// Fraction of half the screen width, measured from the centre, over which a touch ramps from
    /// no steering to full steering; a touch farther out is clamped to full.
    /// </summary>
    public float _touchModeScreenDampenDelta = 0.35f;
    public bool _accelerometerModeEnabled = true;
    public float _touchBackToAccelTiltDelta = 0.2f; // When switching from touch to accel mode, the tilt must exceed this amount before resuming

    public float _introBeginScrollTime = 0.8f;
    public string _UiPanelManagerName = "Panel-Manager";
    public string _UiGameUiPanelName = "Game-UI-Panel";

    private Transform _transform = null;
    private CharacterController _character = null;
    private Vector3 _velocity = Vector3.zero;
    private Animation _animation = null;
    private float _curRotation = 0;
    
    /// <summary>
    /// Same ramp fraction as _touchModeScreenDampenDelta, applied to mouse steering.
    /// </summary>
    private float _mouseScreenDampenDelta = 0.5f;

    /// <summary>
    /// Low-passed accelerometer tilt, kept across steps so each step's SmoothStep starts from the
    /// previous value.
    /// </summary>
    private float _iPhoneTiltSmoothed = 0;
    /// <summary>
    /// HorzAxis is this step's steering target, between -1 and 1 with negative meaning left;
    /// SmoothedHorzAxis is the value that actually drives velocity.
    /// </summary>
    private float HorzAxis = 0;
    private float SmoothedHorzAxis = 0;
    /// <summary>
    /// RawAxis holds the current accelerometer sideways value; RawAxisAtLastTouch copies it while a
    /// finger is down so that later tilt can be compared against it.
    /// </summary>
    private float RawAxis = 0;
    private float RawAxisAtLastTouch = 0;
    /// <summary>
    /// Set while touch steering is in control; accelerometer steering stays off until the device
    /// tilts more than _touchBackToAccelTiltDelta away from its tilt at the last touch.
    /// </summary>
    private bool _touchSuppressingAccel = false;
    
    private bool _paused = false;
    /// <summary>
    /// True from the start until IntroComplete; while it is set, FixedUpdate ignores input and
    /// OnPauseWorld leaves animations alone.
    /// </summary>
    private bool _intro = true;

    private AnimationState _animIdle = null;
    private AnimationState _animBankLeft = null;
    private AnimationState _animBankRight = null;
    private AnimationState[] _animChomp = null;
    private AnimationState _animLvlStartRun = null;

    void Awake () {
        _transform = GetComponent<Transform>();
        _character = GetComponent<CharacterController>();
        _animation = GetComponentInChildren<Animation>();

        // Spawn placement is optional; without a "PlayerSpawn" object the player keeps its scene
        // position.
        GameObject obj = GameObject.Find("PlayerSpawn");
        if (null != obj) {
            _transform.position = obj.transform.position;
        }

        // Applies the starting roll about the forward axis, the same axis ApplyBankingRotation
        // uses.
        _transform.localRotation = Quaternion.AngleAxis (_curRotation, Vector3.forward);

        if(null != _animation)
        {
            _animIdle = _animation["idle"];
            if(null != _animIdle)
            {
                _animation["idle"].layer = 0;
            }
            _animLvlStartRun = _animation["Lvl Start Run"];

            // Banking clips sit on layer 1 above idle and blend additively. Their speed is zero,
            // so they never advance on their own; ApplyBankingAnimations scrubs them by
            // normalizedTime, and ClampForever holds the pose at the clip's end.
            _animBankLeft = _animation["Bank Left"];
            if(null != _animBankLeft)
            {
                _animBankLeft.layer = 1;
                _animBankLeft.blendMode = AnimationBlendMode.Additive;
                _animBankLeft.wrapMode = WrapMode.ClampForever;
                _animBankLeft.enabled = false;
                _animBankLeft.weight = 1.0f;
                _animBankLeft.speed = 0.0f;
            }

            _animBankRight = _animation["Bank Right"];
            if(null != _animBankRight)
            {
                _animBankRight.layer = 1;
                _animBankRight.blendMode = AnimationBlendMode.Additive;
                _animBankRight.wrapMode = WrapMode.ClampForever;
                _animBankRight.enabled = false;
                _animBankRight.weight = 1.0f;
                _animBankRight.speed = 0.0f;
            }

            // Three chomp variants on layer 2, additive so a chomp plays over the running and
            // banking poses; a missing clip leaves a null slot that OnGrabbedNut skips.
            _animChomp = new AnimationState[3];
            _animChomp[0] = _animation["Chomp 1"];
            _animChomp[1] = _animation["Chomp 2"];
            _animChomp[2] = _animation["Chomp 3"];
            for(int i=0; i<_animChomp.Length; i++)
            {
                if(null != _animChomp[i])
                {
                    _animChomp[i].layer = 2;
                    _animChomp[i].blendMode = AnimationBlendMode.Additive;
                    _animChomp[i].weight = 1.0f;
                }
            }
        }
    }

    void OnEnable()
    {
        // Speed zero at time zero freezes the run clip on its first frame until OnGoodiesReady
        // sets its speed to one.
        if(null != _animLvlStartRun)
        {
            _animLvlStartRun.time = 0.0f;
            _animLvlStartRun.speed = 0.0f;
            _animLvlStartRun.enabled = true;
            _animation.Play(_animLvlStartRun.name);
        }

        // Handlers take ref parameters, so the Get* messages return values by writing into the
        // broadcaster's variables.
        Messenger<Vector3>.AddListener(gameObject, "GetPlayerPosition", OnGetPlayerPosition);
        Messenger<float>.AddListener(gameObject, "GetBankingNormalized", OnGetBankingNormalized);

        Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
        
        Messenger<int,int>.AddListener(gameObject, "GrabbedNut", OnGrabbedNut);

        Messenger.AddListener(gameObject, "GoodiesReady", OnGoodiesReady);
    }

    void OnDisable()
    {
        // Unsubscribes with the same names and delegates as OnEnable, so a disabled player stops
        // answering queries and reacting to pauses.
        Messenger<Vector3>.RemoveListener(gameObject, "GetPlayerPosition", OnGetPlayerPosition);
        Messenger<float>.RemoveListener(gameObject, "GetBankingNormalized", OnGetBankingNormalized);

        Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);

        Messenger<int,int>.RemoveListener(gameObject, "GrabbedNut", OnGrabbedNut);

        Messenger.RemoveListener(gameObject, "GoodiesReady", OnGoodiesReady);
    }

    void OnGetPlayerPosition(ref Vector3 pos)
    {
        pos = _transform.position;
    }
    void OnGetBankingNormalized(ref float BankingValueNormalized)
    {
        // ApplyBankingAnimations leaves at most one banking clip non-zero, so the maximum is the
        // current bank amount between 0 and 1 in either direction.
        BankingValueNormalized = Mathf.Max(_animBankLeft.normalizedTime, _animBankRight.normalizedTime);
    }

    void OnPauseWorld(ref bool pauseWorld)
    {
        _paused = pauseWorld;

        // During the intro only the flag is recorded, so a pause message cannot stop or replace
        // the level-start run clip.
        if(null != _animation && false == _intro)
        {
            if(_paused)
            {
                _animation.Stop();
            } 
            else 
            {
                _animation.Play("idle");
            }
        }
    }

    void OnGrabbedNut(ref int type, ref int val)
    {
        if(null != _animation && null != _animChomp && _animChomp.Length > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so chompIndex is 0, 1 or 2
            // for the three slots.
            int chompIndex = UnityEngine.Random.Range(0, _animChomp.Length);
            if(null != _animChomp[chompIndex])
            {
                _animation.Play(_animChomp[chompIndex].name);
            }
        }
    }

    void OnGoodiesReady()
    {
        if(null != _animLvlStartRun)
        {
            // Runs the clip at normal speed from its start, and the two Invokes time the intro
            // against it. With the default 0.8 s the world unpauses 0.8 s in, and IntroComplete
            // fires once the whole clip has played.
            _animLvlStartRun.speed = 1.0f;
            _animation.Rewind();
            _animation.Play(_animLvlStartRun.name);
            Invoke("IntroBeginScroll", _introBeginScrollTime);
            Invoke("IntroComplete", _animLvlStartRun.clip.length);
        }
    }


    void IntroBeginScroll()
    {
        {
            // Broadcasting an unpause lets the level start scrolling while the run clip is still
            // playing; player input stays blocked because _intro is still true.
            bool pauseWorld = false;
            Messenger<bool>.BroadcastToAllListeners("PauseWorld", ref pauseWorld);
        }
    }

    void IntroComplete()
    {
        // Clearing _intro here is what lets FixedUpdate begin reading input.
        _animation.Stop();
        _intro = false;
        
        if(null != _animLvlStartRun)
        {
            _animLvlStartRun.enabled = false;
        }
        
        _animation.Play("idle");

        // Swaps the UI to the in-game panel by dismissing the current panel at once and bringing
        // in _UiGameUiPanelName; this is skipped when the object or component cannot be found.
        if(null != _UiPanelManagerName && null != _UiGameUiPanelName)
        {
            GameObject obj = GameObject.Find(_UiPanelManagerName);
            if(null != obj)
            {
                UIPanelManager panelManager = obj.GetComponent<UIPanelManager>();
                if(null != panelManager)
                {
                    panelManager.DismissImmediate();
                    panelManager.BringIn(_UiGameUiPanelName, UIPanelManager.MENU_DIRECTION.NONE);
                }
            }
        }
    }

    void FixedUpdate () {
        if(false == _paused && false == _intro)
        {
            // When true, HorzAxis is eased by the rate limiter below; when false, SmoothedHorzAxis
            // takes HorzAxis directly. The tilt path, the mouse path and the ramped touch path
            // clear it, and keyboard input leaves it set.
            bool modifyRawAxis = true;
            if(Input.multiTouchEnabled)
            {
                AccelerationHelper.OnUpdate();

                // Read every step, even while a finger is down, so RawAxisAtLastTouch tracks the
                // tilt up to the moment the touch ends.
                RawAxis = -AccelerationHelper.Acceleration.y;
                
                if(_touchModeEnabled)
                {
                    if(Input.touchCount > 0 && !UIManager.instance.DidPointerHitUI(0))
                    {
                        float halfScreenWidth = Screen.width * 0.5f;
                        float screenDampenDelta = _touchModeScreenDampenDelta * halfScreenWidth;
                        if(screenDampenDelta > float.Epsilon)
                        {
                            // Lerp between zero and one using screen bounderies
                            if(Input.GetTouch(0).position.x < halfScreenWidth)
                            {
                                // Example: a screen 1000 wide gives halfScreenWidth 500 and, with
                                // the default 0.35, screenDampenDelta 175. A touch at x 400 gives
                                // -100 and HorzAxis -100/175 ≈ -0.57; a touch at x 900 clamps 400
                                // to 175 and gives 1.
                                HorzAxis = Mathf.Clamp(Input.GetTouch(0).position.x - halfScreenWidth, -screenDampenDelta, 0) / screenDampenDelta;
                            } 
                            else
                            {
                                HorzAxis = Mathf.Clamp(Input.GetTouch(0).position.x - halfScreenWidth, 0, screenDampenDelta) / screenDampenDelta;
                            }
                            
                            modifyRawAxis = false;
                        }
                        else
                        {
                            // With a zero-width ramp, steering falls back to full left or full
                            // right according to which half of the screen was touched.
                            HorzAxis = (Input.GetTouch(0).position.x < halfScreenWidth) ? -1 : 1;
                        }

                        // Records the tilt at this touch and suppresses tilt steering, so
                        // accelerometer input does not compete with the finger.
                        RawAxisAtLastTouch = RawAxis;
                        _touchSuppressingAccel = true;
                    }
                    else
                    {
                        HorzAxis = 0;
                        
                        // Tilt steering resumes only after the device has moved more than
                        // _touchBackToAccelTiltDelta (0.2 by default) from its tilt at the last
                        // touch.
                        if(_touchSuppressingAccel && Mathf.Abs(RawAxisAtLastTouch - RawAxis) > _touchBackToAccelTiltDelta)
                        {
                            _touchSuppressingAccel = false;
                        }
                    }
                }
                if(_accelerometerModeEnabled && !_touchSuppressingAccel)
                {
                    const float iPhoneAccelerometerThreshold = 0.05f;
                    const float iPhoneAccelerometerMinMax = 0.3f;

                    float horz = RawAxis;
                    // Values within 0.05 of level count as no tilt, a dead zone around the resting
                    // position.
                    if(Mathf.Abs(horz) <= iPhoneAccelerometerThreshold)
                    {
                        horz = 0.0f;
                    }
                   
                    if(false == Utilities.AreFloatsEqual(horz, 0.0f))
                    {
                        // Tilt is capped at ±0.3 and, after smoothing, scaled by 1/0.3, so a tilt
                        // of 0.3 or more steers at full strength and 0.15 settles at 0.5. The
                        // smoothing t is 10 × fixedDeltaTime; at a 0.02 s step that is 0.2, which
                        // SmoothStep eases to 0.104 of the gap per step.
                        float newHorz = Mathf.Clamp(horz, -iPhoneAccelerometerMinMax, iPhoneAccelerometerMinMax);

                        // Smooth the value out
                        _iPhoneTiltSmoothed = Mathf.SmoothStep( _iPhoneTiltSmoothed, newHorz, 10.0f * Time.fixedDeltaTime );

                        HorzAxis = _iPhoneTiltSmoothed * (1.0f/iPhoneAccelerometerMinMax);
                    }
                    else
                    {
                        // Inside the dead zone the axis drops straight to zero, but
                        // _iPhoneTiltSmoothed keeps its last value and resumes from it on the next
                        // tilt.
                        HorzAxis = 0;
                    }

                    modifyRawAxis = false;
                }
            }
            else if(Input.GetMouseButton(0) && !UIManager.instance.DidPointerHitUI(0))
            {
                // Mouse steering mirrors the touch ramp using _mouseScreenDampenDelta, so on a
                // screen 1000 wide full steering is reached 250 pixels from the centre.
                float halfScreenWidth = Screen.width * 0.5f;
                float screenDampenDelta = _mouseScreenDampenDelta * halfScreenWidth;
                if(screenDampenDelta > float.Epsilon)
                {
                    // Lerp between zero and one using screen bounderies
                    if(Input.mousePosition.x < halfScreenWidth)
                    {
                        HorzAxis = Mathf.Clamp(Input.mousePosition.x - halfScreenWidth, -screenDampenDelta, 0) / screenDampenDelta;
                    } 
                    else
                    {
                        HorzAxis = Mathf.Clamp(Input.mousePosition.x - halfScreenWidth, 0, screenDampenDelta) / screenDampenDelta;
                    }
                    
                    modifyRawAxis = false;
                }
                else
                {
                    HorzAxis = (Input.mousePosition.x < halfScreenWidth) ? -1 : 1;
                }
                
                modifyRawAxis = false;
            }
            else
            {
                // Without touch support or a held mouse button, the raw keyboard or joystick axis
                // is used and then eased by the rate limiter below.
                HorzAxis = Input.GetAxisRaw("Horizontal");
            }

            if(modifyRawAxis)
            {
                // Rate limiter: SmoothedHorzAxis moves toward HorzAxis by at most fixedDeltaTime ×
                // _horizontalInputSmoothing per step, for example 0.02 × 3 = 0.06, so going from 0
                // to 1 takes about 17 steps.
                float smoothedAmtX = Time.fixedDeltaTime * _horizontalInputSmoothing;
                if(SmoothedHorzAxis < HorzAxis)
                {
                    // Need to smoothstep toward horz
                    // Modify the amt by time and speed
                    if(SmoothedHorzAxis < 0.0f && HorzAxis > float.Epsilon)
                    {
                        // Reversing direction snaps through zero first, so a change from -0.5 to a
                        // rightward target starts at 0 rather than climbing back from -0.5.
                        SmoothedHorzAxis = 0.0f;
                    }

                    SmoothedHorzAxis += smoothedAmtX;
                    
                    // Clamp toward the rawHorz
                    if(SmoothedHorzAxis > HorzAxis)
                    {
                        // Clamping stops the step from overshooting, so SmoothedHorzAxis settles
                        // exactly on HorzAxis.
                        SmoothedHorzAxis = HorzAxis;
                    }
                }
                else
                {
                    // Need to smoothstep toward -horz
                    if(SmoothedHorzAxis > 0.0f && HorzAxis < -float.Epsilon)
                    {
                        SmoothedHorzAxis = 0.0f;
                    }

                    SmoothedHorzAxis -= smoothedAmtX;
                    
                    // Clamp toward the horz
                    if(SmoothedHorzAxis < HorzAxis)
                    {
                        SmoothedHorzAxis = HorzAxis;
                    }
                }
            }
            else
            {
                SmoothedHorzAxis = HorzAxis;
            }

            if(!Utilities.AreFloatsEqual(SmoothedHorzAxis, 0.0f))
            {
                // Mathf.SmoothStep clamps t to the range 0 to 1 and eases it. With _acceleration
                // 10 and a 0.02 s step, t = 0.2 becomes 0.104, so each step covers about 10% of
                // the gap to SmoothedHorzAxis × _sidewaysSpeed.
                _velocity.x = Mathf.SmoothStep(_velocity.x, SmoothedHorzAxis * _sidewaysSpeed, _acceleration * Time.fixedDeltaTime);
            }
            else if(!Utilities.AreFloatsEqual(_velocity.x, 0.0f))
            {
                // With no steering input, velocity decays toward zero at the _deceleration rate
                // and stops updating once Utilities.AreFloatsEqual counts it as zero.
                _velocity.x = Mathf.SmoothStep(_velocity.x, 0.0f, _deceleration * Time.fixedDeltaTime);
            }
                
            // Past ±_movementWidth only outward movement is cancelled, so the player can always
            // steer back toward the centre.
            Vector3 frameMovement = _velocity * Time.fixedDeltaTime;

            // Bounderies
            if(_transform.position.x < -_movementWidth && frameMovement.x < 0)
            {
                frameMovement.x = 0;
            }
            else if(_transform.position.x > _movementWidth && frameMovement.x > 0)
            {
                frameMovement.x = 0;
            }
            
            // Only _velocity.x is ever assigned in this class, so the move is purely sideways.
            _character.Move (frameMovement);

            // Both run after Move and read the updated _velocity.x.
            ApplyBankingRotation();
            ApplyBankingAnimations();
        }
    }

    void ApplyBankingAnimations()
    {
        if(null != _animBankLeft)
        {
            if(_velocity.x < -float.Epsilon)
            {
                // Velocity maps linearly to clip position: with _sidewaysSpeed 8, moving left at 4
                // units per second poses Bank Left at half its length, while the opposite clip is
                // reset and disabled.
                _animBankLeft.normalizedTime = -(_velocity.x / _sidewaysSpeed);
                _animBankLeft.enabled = true;
            }
            else
            {
                _animBankLeft.normalizedTime = 0.0f;
                _animBankLeft.enabled = false;
            }
        }
        
        if(null != _animBankRight)
        {
            if(_velocity.x > float.Epsilon)
            {
                _animBankRight.normalizedTime = _velocity.x / _sidewaysSpeed;
                _animBankRight.enabled = true;
            }
            else
            {
                _animBankRight.normalizedTime = 0.0f;
                _animBankRight.enabled = false;
            }
        }
    }

    void ApplyBankingRotation()
    {
		// Roll is proportional to sideways speed: at -4 with speed 8 and the default 20,
		// newRotation is -0.5 × -20 = 10 degrees about the forward axis, and full speed gives ±20.
		float newRotation = _velocity.x / _sidewaysSpeed * -_maxBankAngle;
        // The rotation is rewritten only when the angle actually changes.
        if (!Utilities.AreFloatsEqual(_curRotation, newRotation))
        {
			_curRotation = newRotation;
			_transform.localRotation = Quaternion.AngleAxis(_curRotation, Vector3.forward);
        }
    }
}
