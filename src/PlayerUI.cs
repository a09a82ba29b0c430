/*
 * On-screen label that follows one player and shows its dimension charges as icons. Setup must run
 * first, and PlayerController calls UpdateUI whenever its charge count changes.
 */
using UnityEngine;
using TMPro;

public class PlayerUI : MonoBehaviour
{
    [SerializeField]
    private Vector3 offset;

    [SerializeField]
    private GameObject[] charges;

    private PlayerController target;
    private RectTransform rectTransform;
    private TextMeshProUGUI nameTxt;

    public void Setup(PlayerController _target)
    {
        rectTransform = GetComponent<RectTransform>();
        nameTxt = GetComponentInChildren<TextMeshProUGUI>();

        target = _target;

        int playerNo = target.playerNumber;

        // Player number 0 is labelled P1 in single player and P2 otherwise; other numbers appear
        // as they are.
        if (playerNo == 0)
            playerNo = GameController.IsSinglePlayer ? 1 : 2;

        nameTxt.text = "P" + playerNo;

        UpdateUI();
    }

    private void Update()
    {
        if (target != null)
            rectTransform.position = Camera.main.WorldToScreenPoint(target.transform.position) + offset;
    }

    public void UpdateUI()
    {
        foreach (GameObject obj in charges)
        {
            obj.SetActive(false);
        }

        // Turns on the first N icons, so charges must hold at least as many icons as the count can
        // reach.
        for (int i = 0; i < target.DimensionCharges; i++)
        {
            charges[i].SetActive(true);
        }
    }
}
