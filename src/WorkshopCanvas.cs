/*
 * Browses Steam Workshop maps. Start subscribes to downloads and runs the first query.
 * queryWorkshop builds a fresh query and keeps it as recentQuery. Paging, sorting and searching
 * change that same object and rerun it through runQuery. queryFinished rebuilds the result buttons
 * and page text, and selectItemInList previews the first result through SetActiveItem.
 * SetActiveItem wires the preview buttons to vote, subscribe, play or unsubscribe. Downloaded maps
 * are copied into the persistent "workshop" folder so they can be loaded as a WorkshopSave.
 */
using CarriedAway.Lang;
using CarriedAway.Sandbox;
using CarriedAway.Steam;
using CarriedAway.Steam.Workshop;

using Facepunch.Steamworks;
using Facepunch.Steamworks.Callbacks;
using static Facepunch.Steamworks.Workshop;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WorkshopCanvas : SingletonA<WorkshopCanvas>
{
	[Header("Maps")]
	public WorkshopItemResultGO itemTemplate;
	public Transform itemsParent;
	/// <summary>
	/// Holds the same buttons that are created under itemsParent. It is emptied together with them
	/// in clearResults.
	/// </summary>
	List<WorkshopItemResultGO> currentItems = new List<WorkshopItemResultGO>();

	[Header("Preview")]
	public Image previewImage;
	public Text previewTitle;
	public Text previewDescription;
	public Text previewAuthor;
	public Text previewSubscribeText;
	public Button previewSubscribe;
	public Button previewUnsubscribe;
	public Button previewUpVote;
	public Button previewDownVote;
	public Text previewUpVoteCount;
	public Text previewDownVoteCount;
	public Text statsTextGO;

	Workshop mWorkshop;
	/// <summary>
	/// Assigned only once a queryWorkshop query has finished. runQuery and the filter and search
	/// methods change and rerun this object.
	/// </summary>
	private Query recentQuery;
	private bool mLastQueryWasUserQuery;
	private UserQueryType mLastQueryCategory;

	[Header("Results")]
	public Text resultsPageDisplay;
	/// <summary>
	/// Stays false until the first query's results are shown, so page clicks before that are
	/// ignored.
	/// </summary>
	private bool mCanMovePage = false;
	private int mNumResults = 0;
	private int mNumPages = 0;
	public int resultsPerPage = 50;
	private int mCurrentPage = 1;
	public StringSet.LanguageKey resultsString;

	[Header("Toggles")]
	public Toggle publicToggle;
	public Toggle myItemsToggle;
	public Toggle subscribedToggle;
	public Toggle ratingToggle;
	public Toggle dateToggle;
	public InputField searchField;
	public GameObject loadingMessage;
	public GameObject failedToLoad;

	public ScrollRect scrollRect;

	[Header("Localisation Strings")]
	public StringSet.LanguageKey deleteAreYouSureString;
	public StringSet.LanguageKey todayString;
	public StringSet.LanguageKey daysAgoString;

	/// <summary>
	/// Keyed by item, so a preview image is downloaded once and reused when the item is selected
	/// again.
	/// </summary>
	private Dictionary<Item, Sprite> mSpriteStore = new Dictionary<Item, Sprite>();
	void Start () {
		mWorkshop = SteamMain.client.Workshop;
		mWorkshop.OnFileDownloaded += onFileDownloaded;

		loadingMessage.SetActive(false);
		failedToLoad.SetActive(false);
		StartCoroutine(queryWorkshop(UserQueryType.Published, false, Order.RankedByPublicationDate));

		searchField.onEndEdit.AddListener(SearchWorkshop);
	}

	public void LoadWorkshop()
	{
		gameObject.SetActive(true);
	}

	//Find map and populate results
	IEnumerator queryWorkshop(UserQueryType type, bool thisUserQuery, Order order, bool movePage = false)
	{
		// A new query starts at page 1. A page move keeps the page the buttons just set.
		if(!movePage)
		{
			mLastQueryCategory = type;
			mLastQueryWasUserQuery = thisUserQuery;
			mCurrentPage = 1;
		}

		Query query = mWorkshop.CreateQuery();
		query.PerPage = resultsPerPage;
		query.Page = mCurrentPage;
		query.QueryType = QueryType.Items;
		query.Order = order;
		query.UserQueryType = type;

		// Setting the user ID limits results to the signed-in user's items; null searches
		// everyone's.
		if (thisUserQuery)
		{
			query.UserId = SteamMain.client.SteamId;
		}
		else
		{
			query.UserId = null;
		}

		query.Run();
		showLoadingMessage(true);

		while (query.IsRunning)
		{
			yield return null;
		}

		recentQuery = query;
		queryFinished(query);
		selectItemInList();
	}

	IEnumerator runQuery(Query query)
	{
		// Reuses the query object with its order, search text and user filter, and changes only
		// the page.
		query.Page = mCurrentPage;
		query.Run();
		showLoadingMessage(true);

		while (query.IsRunning)
		{
			yield return null;
		}

		queryFinished(query);
		selectItemInList();
	}

	public void RunLastQuery()
	{
		failedToLoad.SetActive(false);
		StartCoroutine(runQuery(recentQuery));
	}

	//Get the result of a query.
	private void queryFinished(Query query)
	{
		clearResults();

		Item[] items = query.Items;

		mNumResults = query.TotalResults;
		// Rounds up so a partial last page counts: 120 results at 50 per page give 3 pages, 150 give 3.
		mNumPages = Mathf.CeilToInt((float)mNumResults / resultsPerPage);
		
		// Page 2 at 50 per page displays "51-100".
		int startResult = ((mCurrentPage - 1) * resultsPerPage) + 1;
		int endResult = mCurrentPage * resultsPerPage;
		resultsPageDisplay.text = string.Format("{0}-{1}\n({2} {3})", startResult, endResult, mNumResults, resultsString.Get());

		foreach (Item item in items)
		{
			var button = Instantiate<WorkshopItemResultGO>(itemTemplate, itemsParent);
			button.Init(item, this);
			currentItems.Add(button);
			// A button whose Init left the title empty is hidden but stays in currentItems, so
			// selectItemInList can still pick it.
			button.gameObject.SetActive(button.title.text != string.Empty);
		}

		mCanMovePage = true;
		// Scrolls the list back to the top for the new results.
		scrollRect.verticalScrollbar.value = 1;
	}

	private void showLoadingMessage(bool value) 
	{
		loadingMessage.SetActive(value);
		failedToLoad.SetActive(false);
	}

	public static void SetActiveItem(Item item)
	{
		instance.showLoadingMessage(false);

		instance.StartCoroutine(instance.setItemImage(item));

		instance.previewTitle.text = item.Title;
		instance.previewSubscribe.interactable = true;
		instance.previewSubscribe.gameObject.SetActive(true);
		instance.previewDescription.text = item.Description;
		instance.previewAuthor.text = string.Format("Created by : {0}", item.OwnerName);
		instance.previewUpVoteCount.text = item.VotesUp.ToString();
		instance.previewDownVoteCount.text = item.VotesDown.ToString();
		// Each click listener is removed before a new one is added, so repeated selection does not
		// stack handlers. The vote handlers call SetActiveItem again to refresh the counts.
		instance.previewUpVote.onClick.RemoveAllListeners();
		instance.previewUpVote.onClick.AddListener(() => {item.VoteUp(); SetActiveItem(item);});
		instance.previewDownVote.onClick.RemoveAllListeners();
		instance.previewDownVote.onClick.AddListener(() => {item.VoteDown(); SetActiveItem(item);});
		instance.previewSubscribe.onClick.RemoveAllListeners();
		instance.previewSubscribeText.text = item.Subscribed ? "Play" : "Subscribe";
		instance.previewSubscribe.onClick.AddListener(()=> 
		{
			// For a subscribed item, the first file in its install folder is copied to
			// workshop/<id> unless that file exists. It is then loaded as a WorkshopSave with the
			// item's ID, which is the number SteamMain uses in this map's leaderboard name.
			if (item.Subscribed) 
			{
				//Play Level
				string thisFolder = item.Directory.FullName;
				var filesInFolder = Directory.GetFiles(thisFolder);
				var levelPath = filesInFolder[0];
				
				try
				{
					// Creating a folder that already exists does nothing, and any exception here
					// is ignored.
					System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/workshop");
				}
				catch{}

				string tempName = item.Id.ToString();
				if(!File.Exists(StringManager.BuildPath("workshop/" + tempName)))
					File.Copy(levelPath, StringManager.BuildPath("workshop/" + tempName), true);

				//Load our copy, and copy the workshopid over
				WorkshopSave newWorkshopSave = UnityEngine.ScriptableObject.CreateInstance<WorkshopSave>();
				newWorkshopSave.workshopID = item.Id;
				newWorkshopSave.LoadFromDisk(tempName);

				MapEditor.instance.Load(newWorkshopSave, CarriedAway.Core.GameModeType.Builder, true);
			} 
			else 
			{
				// Disables the button until the coroutine sees the item subscribed and installed.
				// It then calls SetActiveItem again, which relabels the button "Play".
				item.Subscribe();
				instance.previewSubscribeText.text = "Downloading...";
				instance.previewSubscribe.interactable = false;
				instance.waitForItemToDownload(item);
			}
		});
		instance.previewUnsubscribe.onClick.RemoveAllListeners();
		instance.previewUnsubscribe.gameObject.SetActive(item.Subscribed);
		instance.previewUnsubscribe.onClick.AddListener(() =>
		{
			// Both buttons stay hidden until Steam reports the item unsubscribed; the preview is
			// then rebuilt.
			item.UnSubscribe();
			instance.previewUnsubscribe.gameObject.SetActive(false);
			instance.previewSubscribe.gameObject.SetActive(false);
			instance.waitForItemToUnSubscribe(item);
		});
	}

	IEnumerator setItemImage(Item item)
	{
		Sprite sprite = null;
		if(mSpriteStore.ContainsKey(item))
		{
			sprite = mSpriteStore[item];
		}
		else
		{
			WWW www = new WWW(item.PreviewImageUrl);
			yield return www;
			Texture2D tex = www.texture;
			// If the download gives no texture, sprite stays null and the preview image is
			// cleared.
			if(tex != null)
			{
				sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
				// Checked again because another selection of the same item may have added a sprite
				// while this one waited on the download.
				if(!mSpriteStore.ContainsKey(item))
				{
					mSpriteStore.Add(item, sprite);
				}
			}
		}

		previewImage.sprite = sprite;
	}

	void waitForItemToDownload(Item item)
	{
		StartCoroutine(waitForItemToDownloadCR(item));
	}

	void waitForItemToUnSubscribe(Item item)
	{
		StartCoroutine(waitForItemToUnsubscribeCR(item));
	}

	IEnumerator waitForItemToUnsubscribeCR(Item item)
	{
		while(item.Subscribed)
			yield return null;

		WorkshopCanvas.SetActiveItem(item);
	}

	IEnumerator waitForItemToDownloadCR(Item item)
	{
		// Waits until the download has stopped and the item is both installed and subscribed.
		while(item.Downloading || !item.Installed || !item.Subscribed)
			yield return null;

		WorkshopCanvas.SetActiveItem(item);
	}

	/// <summary>
	/// Static handler for every Workshop download. It skips results that are not OK and empty
	/// folders. It copies the first file to workshop/&lt;id&gt;, overwriting, so the Play path
	/// finds an up-to-date copy.
	/// </summary>
	static void onFileDownloaded(ulong id, Result result)
	{
		//When file is downloaded, copy it into the workshop folder
		if (result != Result.OK)
			return;
		Item item = instance.mWorkshop.GetItem(id);
		string thisFolder = item.Directory.FullName;
		var filesInFolder = Directory.GetFiles(thisFolder);
		if (filesInFolder.Length == 0)
			return;
		var levelPath = filesInFolder[0];
		
		try
		{
			System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/workshop");
		}
		catch{}

		//Copy level save into a new directory
		File.Copy(levelPath, StringManager.BuildPath("workshop/" + item.Id), true);
	}

	public void PreviousPageOnClick()
	{
		if(!mCanMovePage) return;
		int oldPage = mCurrentPage;

		mCurrentPage--;
		// On page 1 the page stays 1 and no query runs.
		if(mCurrentPage < 1)
		{
			mCurrentPage = 1;
		}

		if(mCurrentPage != oldPage)
		{
			movePage();
		}
	}

	public void NextPageOnClick()
	{
		if(!mCanMovePage) return;
		int oldPage = mCurrentPage;

		mCurrentPage++;
		// The page count can be 0 when there are no results; the current page then stays at 1.
		if(mCurrentPage > mNumPages)
		{
			// For example, on page 3 of 3 the page becomes 4, is clamped back to 3, and no query
			// runs.
			mCurrentPage = Mathf.Max(mNumPages, 1);
		}

		if(mCurrentPage != oldPage)
		{
			movePage();
		}
	}

	private void movePage()
	{
		StartCoroutine(runQuery(recentQuery));
	}

	private void selectItemInList()
	{
		// Previews the first result. With no results, the loading text gives way to the failure
		// message.
		if (currentItems.Count > 0)
		{
			currentItems[0].button.Select();
			SetActiveItem(currentItems[0].item);
			failedToLoad.SetActive(false);
		}
		else
		{
			loadingMessage.SetActive(false);
			failedToLoad.SetActive(true);
		}
	}

	public void DeleteItem(Item item)
	{
		item.Edit().Delete();
	}

	private void clearResults()
	{
		// Destroys every child of itemsParent, not only the result buttons.
		foreach(Transform child in itemsParent)
		{
			Destroy(child.gameObject);
		}

		currentItems.Clear();
		mCanMovePage = false;
	}

	#region Filters
	public void SortByRating()
	{
		// Sorting reruns the last query on its current page with its user and type filters
		// unchanged.
		recentQuery.Order = Order.RankedByVote;
		StartCoroutine(runQuery(recentQuery));
	}

	public void SortByDate()
	{
		recentQuery.Order = Order.RankedByPublicationDate;
		StartCoroutine(runQuery(recentQuery));
	}

	public void LoadMyMaps()
	{
		// Returns when the toggle is being switched off, so only the toggle that turns on starts a
		// query.
		if (!myItemsToggle.isOn)
			return;

		StartCoroutine(queryWorkshop(UserQueryType.Published, true, Order.RankedByPublicationDate));
	}

	public void LoadEveryonesMaps()
	{
		if (!publicToggle.isOn)
			return;

		StartCoroutine(queryWorkshop(UserQueryType.Published, false, Order.RankedByPublicationDate));
	}

	public void LoadSubscribedMaps()
	{
		if (!subscribedToggle.isOn)
			return;

		StartCoroutine(queryWorkshop(UserQueryType.Subscribed, true, Order.RankedByPublicationDate));
	}

	public void SearchWorkshop(string input)
	{
		// Search resets to page 1. It keeps the last query's user and type filters and replaces
		// its order and search text.
		mCurrentPage = 1;

		recentQuery.Order = Order.RankedByTextSearch;
		recentQuery.SearchText = input;

		StartCoroutine(runQuery(recentQuery));
	}
	#endregion //Filters
}
