/*
 * Fills one workshop result row from a Steamworks item and wires its buttons. The row button makes
 * the item active through WorkshopCanvas. The delete button is shown only to the item's owner and
 * asks for confirmation before deleting through the canvas passed to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Facepunch.Steamworks;
using System;
using CarriedAway.UI;

namespace CarriedAway.Steam.Workshop
{
    public class WorkshopItemResultGO : MonoBehaviour
    {
        public UInt64 id;

        public Text title;
        public Text type;
        public Text date;
        public int rating;
        public Text ratingText;

        public Button button;

        public Button deleteButton;

        public DateTime dateCreated;

        public Facepunch.Steamworks.Workshop.Item item;

        /// <summary>
        /// Set by Init; deleteItem relies on it, so Init must run before the delete button is used.
        /// </summary>
        private WorkshopCanvas workshopCanvas;

        void Awake()
        {
            button.onClick.AddListener(onClick);
            deleteButton.onClick.AddListener(deleteItem);
        }

        public void Init(Facepunch.Steamworks.Workshop.Item item , WorkshopCanvas workshopCanvas)
        {
            id = item.Id;
            this.item = item;

            title.text = item.Title;
            dateCreated = item.Created.Date;
            // Whole days from the creation date's midnight to now: created yesterday at 23:00 and
            // viewed today at 01:00 gives 26 h, so 1 day.
            int days = ( System.DateTime.Now - item.Created.Date).Days;

            string daysago = days == 0 ? workshopCanvas.todayString.Get() : string.Format(  "{0} {1}" , days, workshopCanvas.daysAgoString.Get() );

            date.text =  string.Format(   "{0}" ,daysago);

            rating =  (int)(item.VotesUp - item.VotesDown) ;

            // Only positive ratings get a "+": 7 up and 2 down shows "+5", and zero shows "0".
            string ratingString = rating > 0 ? "+" : string.Empty;
            ratingText.text =  string.Format("{0}{1}", ratingString, rating);

            deleteButton.gameObject.SetActive( SteamMain.client.SteamId == item.OwnerId );

            this.workshopCanvas = workshopCanvas;
        }

        void onClick()
        {
            WorkshopCanvas.SetActiveItem(item);
        }

        void deleteItem()
        {
            var yesNo = UIPopupManager.GiveMeYesNoBox();

            yesNo.title = workshopCanvas.deleteAreYouSureString.Get();

            yesNo.yesCallback = () =>
                {
                    yesNo.Hide();
                    workshopCanvas.DeleteItem(item);

                    // Hides the row straight after the deletion is requested.
                    gameObject.SetActive(false);
                };
            yesNo.noCallback = () => { yesNo.Hide(); };

            yesNo.OnShow();
        }

    }
}
