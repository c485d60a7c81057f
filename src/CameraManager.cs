/*
 * Orbit camera around the folk object, driven by keyboard, mouse and two-finger touch. Each Update
 * frame applies input in a fixed order: arrow-key panning, mouse-drag orbiting, then wheel, key
 * and pinch zooming along the horizontal line to the folk. LookAt then re-aims the camera at the
 * target. A floor at height 0.1 limits downward panning and vertical orbiting, and a camera that
 * ends up below it is nudged back up. The pinch zoom keeps the previous frame's touch positions in
 * fields.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public Camera camera;
    public GameObject folk;

    private float horzRotateSpeed = 240;
    private float vertRotateSpeed = 240;
    private float moveSpeed = 2;
    private float scrollSpeed = 5;
    /// <summary>
    /// Touch positions from the last frame with a two-finger move, compared against the current
    /// ones to detect a pinch.
    /// </summary>
    private Vector2 oldPosition1, oldPosition2;

    /// <summary>
    /// Overwrites both rotate speeds, so orbiting runs at 360 rather than the initialiser values.
    /// </summary>
    void Start()
    {
        horzRotateSpeed = 360;
        vertRotateSpeed = 360;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.Keypad8))
        {
            // Translate without a Space argument moves in the camera's local axes, so "up" follows
            // the camera's tilt.
            camera.transform.Translate(Vector3.up * Time.deltaTime * moveSpeed);
        }
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.Keypad2))
        {
            if (camera.transform.position.y >= 0.1f)
            {
                camera.transform.Translate(Vector3.down * Time.deltaTime * moveSpeed);
            }
        }
        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.Keypad4))
        {
            camera.transform.Translate(Vector3.left * Time.deltaTime * moveSpeed);
        }
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.Keypad6))
        {
            camera.transform.Translate(Vector3.right * Time.deltaTime * moveSpeed);
        }

        if (Input.GetMouseButton(0))
        {
            float deltaX = Input.GetAxis("Mouse X");
            float deltaY = Input.GetAxis("Mouse Y");
            // Only the dominant mouse axis is applied each frame, so a drag either orbits around
            // the target or tilts, never both.
            if (Mathf.Abs(deltaX) >= Mathf.Abs(deltaY))
            {
                camera.transform.RotateAround(folk.transform.position, Vector3.down, Time.deltaTime * horzRotateSpeed * deltaX);
            }
            else
            {
                // Tilt is skipped while the camera sits below the 0.1 floor.
                if (camera.transform.position.y >= 0.1f)
                {
                    camera.transform.RotateAround(folk.transform.position, camera.transform.right, Time.deltaTime * vertRotateSpeed * deltaY);
                }
            }
        }

        Vector3 vect = folk.transform.position - camera.transform.position;
        // Scales wheel zoom by the distance to the target. At distance 10 with a wheel value of
        // 0.1 this gives 20; with deltaTime 0.02 and scrollSpeed 5 the step is 0.1 × 20 = 2 units
        // toward the target.
        float scrollDelta = Input.GetAxis("Mouse ScrollWheel") * vect.magnitude * 20f;
        // Heading in the XZ plane from camera to target; the offsets below are that unit
        // direction, so zooming never changes height.
        float horzAngle = Mathf.Atan2(vect.z, vect.x);
        float offsetScrollX = Time.deltaTime * scrollSpeed * Mathf.Cos(horzAngle);
        float offsetScrollZ = Time.deltaTime * scrollSpeed * Mathf.Sin(horzAngle);
        camera.transform.Translate(offsetScrollX * scrollDelta, 0, offsetScrollZ * scrollDelta, Space.World);
        if (Input.GetKey(KeyCode.Minus) || Input.GetKey(KeyCode.KeypadMinus))
        {
            camera.transform.Translate(-offsetScrollX, 0, -offsetScrollZ, Space.World);
        }
        if (Input.GetKey(KeyCode.Equals) || Input.GetKey(KeyCode.KeypadPlus))
        {
            camera.transform.Translate(offsetScrollX, 0, offsetScrollZ, Space.World);
        }

        if (Input.touchCount == 2)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                Vector3 pos1 = Input.GetTouch(0).position;
                Vector3 pos2 = Input.GetTouch(1).position;
                // The sign picks the direction: spreading the fingers moves toward the target,
                // pinching moves away.
                int zoomIn = IsEnlarge(oldPosition1, oldPosition2, pos1, pos2);
                if (zoomIn > 0)
                {
                    camera.transform.Translate(offsetScrollX, 0, offsetScrollZ, Space.World);
                }
                else if (zoomIn < 0)
                {
                    camera.transform.Translate(-offsetScrollX, 0, -offsetScrollZ, Space.World);
                }
                oldPosition1 = pos1;
                oldPosition2 = pos2;
            }
        }
        camera.transform.LookAt(folk.transform);
        // Runs after LookAt and lifts the camera 0.01 per frame until it is back above the floor.
        if (camera.transform.position.y < 0.1f)
        {
            camera.transform.position += new Vector3(0, 0.01f, 0);
        }
    }

    /// <summary>
    /// Returns 1 or -1 only when the finger spacing changed by more than 0.1 pixels. A change from
    /// 100 to 100.05 returns 0, so jitter does not zoom.
    /// </summary>
    private int IsEnlarge(Vector2 oldPos1, Vector2 oldPos2, Vector2 newPos1, Vector2 newPos2)
    {
        float oldDis = Vector2.Distance(oldPos1, oldPos2);
        float newDis = Vector2.Distance(newPos1, newPos2);
        if (newDis - 0.1 > oldDis)
        {
            return 1;
        }
        else if (oldDis - 0.1 > newDis)
        {
            return -1;
        }
        return 0;
    }
}
