/*
 * Holds four Text references set in the inspector; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorkshopItemPrefab : MonoBehaviour
{
	public Text name;
	public Text type;
	public Text date;
	public Text rating;
}
