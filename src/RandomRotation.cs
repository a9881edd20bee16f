/*
 * Spins an object at a random speed about a fixed or random axis, starting from a random angle.
 * Awake picks the axis, the speed and its sign once. OnEnable then starts a coroutine that turns
 * the object about every 0.0333 seconds by elapsed time times speed. It skips the turn while a
 * PauseWorld message has set the paused flag.
 */
using UnityEngine;
using System.Collections;

public class RandomRotation : MonoBehaviour
{
    public float _AngularVelocityMin = 50.0f;
    public float _AngularVelocityMax = 100.0f;
    public bool _RandomizeSpinDirection = true;
    public enum Axis
    {
        RANDOM,
        X,
        Y,
        Z,
    };
    public Axis _WhichAxis;

    Vector3 _randomAxis = new Vector3();
    float _angularVelocity;

    private Transform _transform;

    private bool _paused;

    void Awake()
    {
        _transform = transform;

        // RANDOM and any unknown value take a normalized random direction; the others use the
        // matching local axis, since Rotate works in local space by default.
        switch (_WhichAxis)
        {
            case Axis.RANDOM:
            default:
                _randomAxis.x = Random.Range(-1.0f, 1.0f);
                _randomAxis.y = Random.Range(-1.0f, 1.0f);
                _randomAxis.z = Random.Range(-1.0f, 1.0f);
                _randomAxis.Normalize();
                break;
            case Axis.X:
                _randomAxis = Vector3.right;
                break;
            case Axis.Y:
                _randomAxis = Vector3.up;
                break;
            case Axis.Z:
                _randomAxis = Vector3.forward;
                break;
        }
        _angularVelocity = Random.Range(_AngularVelocityMin, _AngularVelocityMax);

        _transform.Rotate(_randomAxis, Random.Range(0.0f, 360.0f));

        // randomly invert spin direction
        if (_RandomizeSpinDirection && Random.Range(0, 1000) < 500)
        {
            _angularVelocity = -_angularVelocity;
        }
    }

    void OnEnable()
    {
        Messenger<bool>.AddListener(gameObject, "PauseWorld", OnPauseWorld);
        // A speed of zero starts no coroutine. Disabling stops the coroutine, so each enable starts
        // a new one.
        if (Mathf.Abs(_angularVelocity) > float.Epsilon)
        {
            StartCoroutine(UpdateRotation());
        }
    }

    void OnDisable()
    {
        Messenger<bool>.RemoveListener(gameObject, "PauseWorld", OnPauseWorld);
        StopAllCoroutines();
    }
    void OnPauseWorld(ref bool pauseWorld)
    {
        _paused = pauseWorld;
    }

    IEnumerator UpdateRotation()
    {
        float lastTime = Time.time;
        while (true)
        {
            float thisTime = Time.time;
            // Rotation follows real elapsed time, so a longer wait still turns the object by speed
            // times time. While paused, lastTime keeps advancing, so resuming causes no jump.
            float deltaTime = thisTime - lastTime;
            lastTime = thisTime;
            if (!_paused)
            {
                _transform.Rotate(_randomAxis, deltaTime * _angularVelocity);
            }
            yield return new WaitForSeconds(0.0333f);
        }
    }
}
