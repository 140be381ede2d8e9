/*
 * Forwards a click on this object's Button to WorkshopScene.CategoryButtonOnClick, passing the
 * query type and user flag set on this component.
 */
using UnityEngine;
using UnityEngine.UI;

using static Facepunch.Steamworks.Workshop;

namespace CarriedAway.Steam.Workshop
{
	public class WorkshopCategoryButton : MonoBehaviour
	{
		public bool thisUserQuery;
		public UserQueryType userQueryType;

		void Awake()
		{
			Button button = GetComponent<Button>();
			button.onClick.AddListener(onClick);
		}

		void onClick()
		{
			WorkshopScene.CategoryButtonOnClick(userQueryType, thisUserQuery);
		}
	}
}
