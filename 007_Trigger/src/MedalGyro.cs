using UnityEngine;

/// <summary>
/// 3D medal script
/// </summary>
public class MedalGyro : MonoBehaviour
{
    /// <summary>
    /// Represents inverse values of gyro so that we get local gyro data
    /// </summary>
    private Quaternion _gyroInverse = Quaternion.identity;

    /// <summary>
    /// Used for clamping
    /// </summary>
    private Vector3 _eulerAngle = Vector3.zero;

    private bool _disableMovement = false;

    private float _prevXRotation = 0.0f;
	private float _prevYRotation = 0.0f;

    private const float MaxRotationAngle = 15.0f;

    /// <summary>
    /// Property to allow use to start checking for gyro input
    /// </summary>
    public bool DisableMovement
    {
        set
        {
            _disableMovement = value;
        }
    }
    
    /// <summary>
    /// First method ran in initialization
    /// Enables gyro
    /// </summary>
    private void Awake()
    {
        Input.gyro.enabled = true;
    }

    /// <summary>
    /// Checks for input and updates the euler angles
    /// </summary>
    private void Update()
    {
        if (_disableMovement)
            return;
        UpdateRotation();
    }

    public void ResetRotation()
    {
        // Stores the inverse of the current attitude so later readings are relative to this pose.
        _gyroInverse = Quaternion.Inverse(Input.gyro.attitude);

        // Zeroing the previous angles matches the new relative origin, so the next update applies
        // almost no jump.
        _prevXRotation = _prevYRotation = 0.0f;
        transform.rotation = Quaternion.identity;
    }

    public void UpdateRotation()
    {
        Vector2 currentGyroAngles = new Vector2();

        //Grab Local gyro values
        Quaternion gyroValues = _gyroInverse * Input.gyro.attitude;
        currentGyroAngles.x = gyroValues.eulerAngles.x;
        currentGyroAngles.y = gyroValues.eulerAngles.y;

        //Change angles when they are above 180 to negative
        //Used for math when clamping values
        currentGyroAngles.x = currentGyroAngles.x > 180.0f ? currentGyroAngles.x - 360.0f : currentGyroAngles.x;
        currentGyroAngles.y = currentGyroAngles.y > 180.0f ? currentGyroAngles.y - 360.0f : currentGyroAngles.y;

        //Scale values by specified scale
        var rX = (currentGyroAngles.x - _prevXRotation) * 0.5f;
        // Only the change since last frame is applied, at half strength: a 10 degree tilt since
        // the previous frame turns the model 5 degrees.
        var rY = (currentGyroAngles.y - _prevYRotation) * 0.5f;

        //Apply Local Rotation
        transform.Rotate(0.0f, rY, 0.0f);
        transform.Rotate(rX, 0.0f, 0.0f);

        // Reads the result back as -180..180 so the clamp keeps the medal within 15 degrees either
        // way; z is never set and stays 0.
        var xAngle = transform.eulerAngles.x > 180.0f ? transform.eulerAngles.x - 360.0f : transform.eulerAngles.x;
        var yAngle = transform.eulerAngles.y > 180.0f ? transform.eulerAngles.y - 360.0f : transform.eulerAngles.y;

        //Clamp Final Values
        _eulerAngle.x = Mathf.Clamp(xAngle, -MaxRotationAngle, MaxRotationAngle);
        _eulerAngle.y = Mathf.Clamp(yAngle, -MaxRotationAngle, MaxRotationAngle);
        //Apply Final rotations and save prev values for next frame
        transform.eulerAngles = _eulerAngle;
        // The raw gyro angles are stored, not the clamped ones, so tilting back from past the
        // limit starts moving the model at once.
        _prevXRotation = currentGyroAngles.x;
        _prevYRotation = currentGyroAngles.y;
    }
}
