/*
 * A trigger item that applies its effect when a Player-tagged collider enters it, then destroys
 * itself. The only type, Charge, plays a sound and adds one dimension charge. The player's setter
 * caps that charge at its maximum.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    private enum PickupType
    {
        Charge
    }

    [SerializeField]
    private PickupType pickupType;

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.transform.CompareTag("Player"))
        {
            // Relies on every Player-tagged object carrying a PlayerController.
            PlayerController player = col.transform.GetComponent<PlayerController>();

            switch (pickupType)
            {
                case PickupType.Charge:
                    AudioController.Play(GameAudio.ChargePickUp);
                    player.DimensionCharges++;
                    break;

                default:
                    break;
            }

            Destroy(gameObject);
        }
    }
}
