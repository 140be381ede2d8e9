/*
 * Runs the Steam Workshop browser scene as a singleton. Category buttons start a paged Steamworks
 * query, and the results are listed as rows under resultsParent. Selecting an item fills a preview
 * panel whose buttons vote, subscribe, play or delete. queryWorkshop remembers the last category
 * and user flag so the page buttons can re-run it with a new page, and mCanMovePage blocks paging
 * while a query is in flight. Playing an item copies the first file of its install folder into the
 * persistent workshop folder, loads it as a WorkshopSave and hands it to LevelLoader.
 * onFileDownloaded makes the same copy whenever a download finishes.
 */
using Facepunch.Steamworks;
using Item = Facepunch.Steamworks.Workshop.Item;
using Query = Facepunch.Steamworks.Workshop.Query;
using QueryType = Facepunch.Steamworks.Workshop.QueryType;
using UserQueryType = Facepunch.Steamworks.Workshop.UserQueryType;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using CarriedAway.Steam;
using CarriedAway.Steam.Workshop;
using CarriedAway.Tooltip;
using CarriedAway.UI;
using CarriedAway.LevelSelect;

public class WorkshopScene : SingletonA<WorkshopScene>
{
    public  Transform resultsParent;

    public Image previewImage;
    public Text previewLevelName;
    public Text previewLevelCreator;
    public Text previewLevelYesNoVotes;
    public Button previewLevelYesVote;
    public Button previewLevelNoVote;
    public Button previewLevelSubscribe;
    public Button previewLevelUnsubscribe;
    public Button previewLevelEdit;
    public Button previewLevelPlay;
    public Button previewLevelDelete;
    public Button previewOpenComments;
    public GameObject downloadingMessage;
    public Text resultsPageDisplay;

    public WorkshopItemResultGO itemTemplate; 

    public GameObject loadingMessageTemplate;

    public int resultsPerPage = 20;

    private Workshop mWorkshop;
    /// <summary>
    /// Preview sprites cached per item so reselecting one skips the download; failed downloads are
    /// not cached and are retried next time.
    /// </summary>
    private Dictionary<Item, Sprite> mSpriteStore = new Dictionary<Item, Sprite>();
    
    /// <summary>
    /// The last query's user flag and category, replayed by movePage.
    /// </summary>
    private bool mLastQueryWasUserQuery;

    private UserQueryType mLastQueryCategory;

    private int mCurrentPage = 1;
    /// <summary>
    /// True only between a finished query and the next clearResults, so page buttons do nothing
    /// while a query is loading.
    /// </summary>
    private bool mCanMovePage = false;
    private int mNumResults;
    private int mNumPages;

    void Start ()
	{
        mWorkshop = SteamMain.client.Workshop;

        // Downloaded files are copied into the persistent workshop folder as they arrive, whether
        // or not an item is selected.
        mWorkshop.OnFileDownloaded += onFileDownloaded;
	}

    void OnDestroy()
    {
        // Start may not have run, in which case mWorkshop is still null.
        if (mWorkshop != null)
            mWorkshop.OnFileDownloaded -= onFileDownloaded;
    }
	
	void Update ()
	{
	    // Escape leaves the scene the same way the back button does.
	    if(Input.GetKeyDown(KeyCode.Escape))
            BackButtonOnClick();
	}


    IEnumerator queryWorkshop(UserQueryType type, bool thisUserQuery, bool movePage = false)
    {
        // A fresh category query records itself and restarts at page 1; a page move keeps the page
        // already set by the page buttons.
        if (!movePage)
        {
            mLastQueryCategory = type;

            mLastQueryWasUserQuery = thisUserQuery;

            mCurrentPage = 1;
        }

        Query query = mWorkshop.CreateQuery();

        query.PerPage = resultsPerPage;
        query.Page = mCurrentPage;
        query.QueryType = QueryType.Items;
        query.UserQueryType = type;
        // Limits results to the current Steam user's items; otherwise UserId is cleared so items
        // from all users match.
        if (thisUserQuery)
            query.UserId = SteamMain.client.SteamId;
        else
            query.UserId = null;

        query.Run();

        // Clears the list and preview and shows the loading row, which queryFinished removes when
        // it clears again.
        showLoadingMessage();

        // Polled once per frame until Steamworks completes the query.
        while (query.IsRunning)
            yield return null;

        queryFinished(query);
    }



    public static void CategoryButtonOnClick(UserQueryType type, bool userQuery)
    {
        // Static entry point for UI code; the coroutine runs on the singleton instance.
        SingletonA<WorkshopScene>.instance.StartCoroutine( SingletonA<WorkshopScene>.instance.queryWorkshop(type, userQuery));
    }

    public static void SetActiveItem(Item item)
    {
        SingletonA<WorkshopScene>.instance.StartCoroutine(SingletonA<WorkshopScene>.instance.setItemImage(item));

        WorkshopScene.instance.previewLevelName.text =      item.Title;
        WorkshopScene.instance.previewLevelCreator.text =   item.OwnerName;
        WorkshopScene.instance.previewLevelYesNoVotes.text = string.Format("{0}/{1}", item.VotesUp, item.VotesDown );

        // Listeners are removed before being added so repeated selections, including the refresh
        // after a vote, don't stack handlers.
        WorkshopScene.instance.previewLevelYesVote.onClick.RemoveAllListeners();
        WorkshopScene.instance.previewLevelNoVote.onClick.RemoveAllListeners();
        WorkshopScene.instance.previewOpenComments.onClick.RemoveAllListeners();
        WorkshopScene.instance.previewLevelYesVote.interactable = true;
        WorkshopScene.instance.previewLevelNoVote.interactable = true;
        WorkshopScene.instance.previewLevelSubscribe.interactable = true;
        WorkshopScene.instance.previewLevelUnsubscribe.interactable = true;
        WorkshopScene.instance.previewLevelEdit.interactable = true;
        WorkshopScene.instance.previewLevelDelete.interactable = true;
        WorkshopScene.instance.previewOpenComments.interactable = true;
        WorkshopScene.instance.previewLevelYesVote.onClick.AddListener(
            () =>
            {
                // Votes, then re-runs SetActiveItem to refresh the panel from the item.
                item.VoteUp();

                SetActiveItem(item);
            }
            );

        WorkshopScene.instance.previewLevelNoVote.onClick.AddListener(
            () =>
            {
                item.VoteDown();

                SetActiveItem(item);
            }
            );

        WorkshopScene.instance.previewOpenComments.onClick.AddListener(()=>
            {
                SteamMain.client.Overlay.OpenUrl("steam://url/CommunityFilePage/" + item.Id);
            }
            );

        bool subscribed = item.Subscribed;
        bool isYours = item.OwnerId == SteamMain.client.SteamId;
        bool isInstalled = item.Installed;
        bool isDownloading = item.Downloading;

        WorkshopScene.instance.previewLevelSubscribe.gameObject.SetActive(!subscribed);
        WorkshopScene.instance.previewLevelUnsubscribe.gameObject.SetActive(subscribed);

        WorkshopScene.instance.previewLevelEdit.gameObject.SetActive(isYours);
        // Play needs the item installed; while it isn't, the button's tooltip is enabled instead.
        WorkshopScene.instance.previewLevelPlay.interactable = isInstalled;

        WorkshopScene.instance.previewLevelPlay.GetComponent<MouseOverTooltip>().isEnabled = !isInstalled;
        WorkshopScene.instance.previewLevelDelete.gameObject.SetActive(isYours);

        WorkshopScene.instance.downloadingMessage.SetActive(isDownloading);

        WorkshopScene.instance.previewLevelSubscribe.onClick.RemoveAllListeners();
        WorkshopScene.instance.previewLevelUnsubscribe.onClick.RemoveAllListeners();
        WorkshopScene.instance.previewLevelEdit.onClick.RemoveAllListeners();
        WorkshopScene.instance.previewLevelPlay.onClick.RemoveAllListeners();

        WorkshopScene.instance.previewLevelSubscribe.onClick.AddListener(() =>
            {
                item.Subscribe();
                // Subscribing also requests the download; the panel is re-read one real-time
                // second later to pick up the new subscription and download state.
                item.Download(true);

                WorkshopScene.instance.waitThenSetActiveItem(item);
            }
            );
        WorkshopScene.instance.previewLevelUnsubscribe.onClick.AddListener(
            () =>
            {
                item.UnSubscribe();
                WorkshopScene.instance.waitThenSetActiveItem(item);
            }
            );

        WorkshopScene.instance.previewLevelEdit.onClick.AddListener(
            () =>
            {
            }
            );

        WorkshopScene.instance.previewLevelPlay.onClick.AddListener(
            () =>
            {
                string path = item.Directory.FullName;
                // Takes the first file in the install folder as the level file.
                string sdfile = Directory.GetFiles(path)[0];
                string sdname = Path.GetFileNameWithoutExtension(sdfile);
                try
                {
                    // CreateDirectory does nothing if the folder exists; any exception is
                    // swallowed so the copy below still runs.
                    Directory.CreateDirectory(Application.persistentDataPath + "/workshop");
                }
                catch
                {
                }

                string id = item.Id.ToString();
                // Overwrites any earlier copy under the item's id, the same name onFileDownloaded
                // writes.
                File.Copy(sdfile, StringManager.BuildPath("workshop/" + id), true);

                var store = ScriptableObject.CreateInstance<WorkshopSave>();
                // The save is loaded by id from the copy just made, then tagged with the workshop
                // id.
                store.LoadFromDisk(id);
                store.workshopID = item.Id;

                LevelLoader.fromWorkshop = true;
                LevelLoader.workShopMapSave = store;

                SceneController.ChangeScene("skeleton");
            }
            );

        WorkshopScene.instance.previewLevelDelete.onClick.AddListener(
            () =>
            {
                item.Edit().Delete();

                // Clears the list and preview after the delete request; no new query is started.
                SingletonA<WorkshopScene>.instance.clearResults();
            }
            );
    }

    void waitThenSetActiveItem(Item item)
    {
        StartCoroutine(waitThenSetActiveItemCR(item));
    }

    IEnumerator waitThenSetActiveItemCR(Item item)
    {
        // Unscaled wait, so it completes even with the time scale at zero.
        yield return new WaitForSecondsRealtime(1.0f);

        SetActiveItem(item);
    }


    public void BackButtonOnClick()
    {
        SceneController.ChangeScene("skeleton");
    }

    private static void onFileDownloaded(ulong id, Facepunch.Steamworks.Callbacks.Result result)
    {
        // Failed downloads, and below, empty install folders are ignored.
        if (result != Facepunch.Steamworks.Callbacks.Result.OK)
            return;

        // Static handler, so it reaches the workshop through the singleton instance.
        var item = SingletonA<WorkshopScene>.instance.mWorkshop.GetItem(id);

        string path = item.Directory.FullName;
        string[] files = Directory.GetFiles(path);
        if (files.Length == 0)
            return;
        string sdfile = files[0];
        string sdname = Path.GetFileNameWithoutExtension(sdfile);

        try
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/workshop");
        }
        catch
        {
        }

        File.Copy(sdfile, StringManager.BuildPath("workshop/" + item.Id), true);
    }

    private void queryFinished(Query query)
    {
        clearResults();

        var results = query.Items;

        mNumResults = query.TotalResults;

        // Rounds up: 45 results at 20 per page gives 3 pages, and 0 results gives 0 pages.
        mNumPages = Mathf.CeilToInt(mNumResults / (float)resultsPerPage);

        // Shown as "1/3" with "(45 results)" on the next line.
        resultsPageDisplay.text = string.Format("{0}/{1}\n({2} results)" , mCurrentPage, mNumPages, mNumResults);

        foreach (var item in results)
        {
            var newGo = Instantiate(itemTemplate, resultsParent);

            newGo.title.text = item.Title;
            // Formats Score with two decimals over a fixed 5, such as "3.50/5".
            newGo.ratingText.text = string.Format("{0:F2}/{1}" , item.Score , 5);

            newGo.item = item;
        }

        mCanMovePage = true;
    }

    void showLoadingMessage()
    {
        clearResults();
        Instantiate(loadingMessageTemplate, resultsParent);
    }


    private void clearResults()
    {
        // Destroys every row, including the loading message.
        foreach (Transform child in resultsParent)
            Destroy(child.gameObject);

        SingletonA<WorkshopScene>.inst.previewImage.sprite = null;

        WorkshopScene.instance.previewLevelName.text = string.Empty;
        WorkshopScene.instance.previewLevelCreator.text = string.Empty;
        WorkshopScene.instance.previewLevelYesNoVotes.text = string.Empty;
        
        WorkshopScene.instance.previewLevelYesVote.onClick.RemoveAllListeners();
        WorkshopScene.instance.previewLevelNoVote.onClick.RemoveAllListeners();
        // The preview buttons stay disabled until SetActiveItem re-enables them for a selected
        // item.
        WorkshopScene.instance.previewLevelYesVote.interactable = false;
        WorkshopScene.instance.previewLevelNoVote.interactable = false;
        WorkshopScene.instance.previewLevelSubscribe.interactable = false;
        WorkshopScene.instance.previewLevelUnsubscribe.interactable = false;
        WorkshopScene.instance.previewLevelEdit.interactable = false;
        WorkshopScene.instance.previewLevelPlay.interactable = false;
        WorkshopScene.instance.previewLevelDelete.interactable = false;
        WorkshopScene.instance.previewOpenComments.interactable = false;

        mCanMovePage = false;
    }

    IEnumerator setItemImage(Item item)
    {
        Sprite sprite = null;
        if (mSpriteStore.ContainsKey(item))
        {
            sprite = mSpriteStore[item];
        }
        else
        {
            // Downloads the preview from the item's URL; the coroutine resumes when the request
            // completes.
            WWW www = new WWW(item.PreviewImageUrl);

            yield return www;

            Texture2D tex2D = www.texture;

            if (tex2D != null)
            {
                sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), Vector2.zero);

                mSpriteStore.Add(item, sprite);
            }
        }

        // A null sprite clears the preview when the download gave no texture.
        previewImage.sprite = sprite;
    }

    public void FirstPageOnClick()
    {
        if (!mCanMovePage)
            return;

        int oldPage = mCurrentPage;

        mCurrentPage = 1;
        if (mCurrentPage != oldPage)
            movePage();
    }

    public void PreviousPageOnClick()
    {
        if (!mCanMovePage)
            return;

        int oldPage = mCurrentPage;

        // Clamped at page 1; movePage runs only if the page actually changed.
        mCurrentPage--;

        if (mCurrentPage < 1)
            mCurrentPage = 1;

        if ( mCurrentPage != oldPage )
            movePage();
    }

    public void NextPageOnClick()
    {
        if (!mCanMovePage)
            return;

        int oldPage = mCurrentPage;

        // On page 3 of 3 this clamps back to 3, equal to the old page, so no query runs.
        mCurrentPage++;

        // With 0 pages this stays on page 1.
        if (mCurrentPage > mNumPages)
            mCurrentPage = Mathf.Max(mNumPages, 1);

        if( mCurrentPage != oldPage )
            movePage();
    }

    public void LastPageOnClick()
    {
        if (!mCanMovePage)
            return;

        int oldPage = mCurrentPage;

        // With 0 pages the last page is treated as page 1.
        mCurrentPage = Mathf.Max(mNumPages, 1);

        if (mCurrentPage != oldPage)
            movePage();
    }

    private void movePage()
    {
        // Re-runs the remembered query with movePage true, so mCurrentPage is kept and the
        // category is not re-recorded.
        StartCoroutine( this.queryWorkshop(mLastQueryCategory, mLastQueryWasUserQuery, true ) );
    }
}
