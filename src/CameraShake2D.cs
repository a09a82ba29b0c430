using UnityEngine;

/// <summary>
/// Shakes the camera around its rest position by stress squared; the stress wears off over time.
/// </summary>
public class CameraShake2D : MonoBehaviour
{
    public static CameraShake2D instance;

    public float maxOffset = 0.5f;
    [Tooltip("Stress lost per second")]
    public float recoveryRate = 1f;

    private float stress;
    private Vector3 restPosition;

    private void Awake()
    {
        instance = this;
        restPosition = transform.localPosition;
    }

    /// <summary>
    /// Adds stress, capped at 1.
    /// </summary>
    public void InduceStress(float amount)
    {
        stress = Mathf.Clamp(stress + amount, 0f, 1f);
    }

    private void Update()
    {
        float shake = maxOffset * stress * stress;
        transform.localPosition = restPosition + new Vector3(Random.Range(-1f, 1f) * shake, Random.Range(-1f, 1f) * shake);
        stress = Mathf.Clamp(stress - recoveryRate * Time.deltaTime, 0f, 1f);
    }
}
