/*
 * Makes the camera follow the player smoothly with SmoothDamp. The target shifts toward the mouse
 * once the cursor leaves a central dead zone. A shake offset, which other components start through
 * the static Instance, is added on top. If the target gets farther than maxCatchUpDistance, the
 * camera snaps to it.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [Header("Target")]
    public Transform player;
    private Camera cam;
    public static CameraController Instance { get; private set; }

    [Header("Smooth Follow")]
    public float smoothTime = 0.3f;
    public float maxCatchUpDistance = 5f;

    [Header("Mouse Offset")]
    public float maxOffset = 3f;
    [Range(0f, 1f)] public float mouseDeadZone = 0.2f;

    [Header("Shake")]
    public float shakeDefaultDuration = 0.15f;
    public float shakeDefaultMagnitude = 0.3f;

    private Vector3 velocity = Vector3.zero;
    private Vector3 shakeOffset = Vector3.zero;

    private void Awake()
    {
        // The last CameraController to wake becomes Instance. PlayerController reads it for hit
        // shakes.
        Instance = this;
        cam = GetComponent<Camera>();

        // Автоматически найти игрока, если не назначен
        if (player == null)
        {
            var playerGO = GameObject.FindGameObjectWithTag("Player");
            if (playerGO != null)
                player = playerGO.transform;
        }
    }

    private void LateUpdate()
    {
        if (player == null)
            return;

        // Позиция мыши в нормализованных координатах экрана
        Vector2 mouseOffset = GetNormalizedMouseOffset();

        // Плавное смещение вдоль оси мыши с учётом мёртвой зоны
        float offsetMagnitude = mouseOffset.magnitude;
        Vector2 offsetDirection = Vector2.zero;

        // With mouseDeadZone 0.2 and a cursor magnitude of 0.6, t is (0.6 − 0.2) / 0.8 = 0.5,
        // giving a 1.5-unit offset when maxOffset is 3. InverseLerp clamps t to 1, so corners
        // never exceed maxOffset.
        if (offsetMagnitude > mouseDeadZone)
        {
            offsetDirection = mouseOffset.normalized;
            // Плавное увеличение смещения от 0 до 1 после превышения мёртвой зоны
            float t = Mathf.InverseLerp(mouseDeadZone, 1f, offsetMagnitude);
            offsetDirection *= t;
        }

        // Смещение добавляем к позиции игрока в мировых координатах
        Vector3 offset = new Vector3(offsetDirection.x, offsetDirection.y, 0f) * maxOffset;

        // Целевая позиция камеры (игрок + смещение мыши + тряска)
        Vector3 targetPos = player.position + offset + shakeOffset;
        // Only x and y follow the target, so the camera keeps its own depth.
        targetPos.z = transform.position.z; // Сохраняем глубину камеры

        // Проверка на экстренное дотягивание
        if (Vector3.Distance(transform.position, targetPos) > maxCatchUpDistance)
        {
            transform.position = targetPos;
            // Clearing velocity stops SmoothDamp from carrying the pre-snap motion into later
            // frames.
            velocity = Vector3.zero;
        }
        else
        {
            transform.position = Vector3.SmoothDamp(
                transform.position,
                targetPos,
                ref velocity,
                smoothTime
            );
        }
    }

    private Vector2 GetNormalizedMouseOffset()
    {
        Vector3 mousePos = Input.mousePosition;
        float halfW = Screen.width / 2f;
        float halfH = Screen.height / 2f;

        // Maps pixels to −1 at the left edge and 1 at the right, measured from the screen centre.
        // On a 1920-wide screen, x = 1440 gives (1440 − 960) / 960 = 0.5.
        float x = (mousePos.x - halfW) / halfW;
        float y = (mousePos.y - halfH) / halfH;

        return new Vector2(x, y);
    }

    // ===============================
    // МЕТОД ДИРЕКЦИОННОЙ ТРЯСКИ
    // ===============================

    public void ShakeDirectional(float duration, float magnitude, Vector2 direction)
    {
        Debug.Log($"[Camera] Shake called: dir={direction}, duration={duration}, mag={magnitude}");
        // This also cancels a running shake, so a new shake replaces the old one rather than
        // stacking. A zero direction normalizes to zero and produces no movement.
        StopAllCoroutines();
        StartCoroutine(DoShake(duration, magnitude, direction.normalized));
    }

    private System.Collections.IEnumerator DoShake(float duration, float magnitude, Vector2 dir)
    {
        float elapsed = 0f;

        while (elapsed < duration)
        {
            // Синусоидальное ослабление по времени
            float strength = Mathf.Sin((elapsed / duration) * Mathf.PI) * magnitude;

            shakeOffset = new Vector3(
                dir.x * strength,
                dir.y * strength,
                0f
            );
            elapsed += Time.deltaTime;
            yield return null;
        }

        shakeOffset = Vector3.zero;
    }
}
