/*
 * Builds and drives a carousel of unlocked pins and exclusive items. GoToItem is the entry point:
 * InitPinLabels gathers names, CreateItem instantiates a prefab per name, UpdateChildOrder parents
 * the 2D views under _2DRoot and moves each pin's matching Medal3D into _medalDisplayRoot, and
 * UpdateItemData shows the chosen entry. After that, arrow buttons and carousel swipes (caught in
 * Update) move _indexItem, switching the old medal off and the new one on. Share, save and
 * item-change requests go out through static delegates, and fading the panel out through
 * PanelAlpha empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Trigger.Service;
using Trigger.Service.SolviBexAudioService;
using Trigger.Utils;

namespace Trigger
{
/// Carousel of all collectible items in the app
public class CollectibleItemPanel : MonoBehaviour
{
	/// <summary>
	/// These delegates are static, so every instance of the panel raises the same handlers. They
	/// fire below on pin presses, on share and save requests, and on item changes.
	/// </summary>
	public delegate void OnCollectiblePressedEvent();
	public static OnCollectiblePressedEvent OnCollectiblePressed;

	public delegate void OnSaveGifItemPressedEvent(string gifUrl);
	public static OnSaveGifItemPressedEvent OnSaveGifItemPressed;
	public delegate void OnSharePhotoItemPressedEvent();
	public static OnSharePhotoItemPressedEvent OnSharePhotoItemPressed;
	public delegate void OnSavePhotoItemPressedEvent();
	public static OnSavePhotoItemPressedEvent OnSavePhotoItemPressed;
	public delegate void OnShareGifItemPressedEvent(string gifPath);
	public static OnShareGifItemPressedEvent OnShareGifItemPressed;

	public delegate void OnChangedItemEvent();
	public static OnChangedItemEvent OnChangedItem;

	public delegate void OnOverwriteShareEvent(bool flag);
	public static OnOverwriteShareEvent OnOverwriteShare;

	public int CollectibleCount
	{
		get
		{
			return _collectibleItems.Count;
		}
	}

	/// <summary>
	/// Null when the list is empty or the current entry is an exclusive item. The count check keeps
	/// the -1 index set by OnAlpaOut from being read.
	/// </summary>
	public UnlockedPin CurrentUnlockedPin
	{
		get
		{
			UnlockedPin pin = null;
			if (_collectibleItems.Count > 0)
			{
				if (_collectibleItems[_indexItem] is UnlockedPin)
				{
					pin = _collectibleItems[_indexItem] as UnlockedPin;
				}
			}
			return pin;
		}
	}

	/// <summary>
	/// Names gathered by InitPinLabels. CreateItem turns each name into an entry of
	/// _collectibleItems, but in a different order, with pins first.
	/// </summary>
	private List<string> _itemNames = new List<string>();
	private List<BaseItem> _collectibleItems = new List<BaseItem>();

	[SerializeField]
	private List<GameObject> labels;

	[SerializeField]
	private Text characterText;
	[SerializeField]
	private Text factionText;
	[SerializeField]
	private Text counterText;
	[SerializeField]
	private Carousel_CollectibleItem _carousel;
	[SerializeField]
	private Transform _2DRoot;
	[SerializeField]
	private GameObject _unlockedPinPrefab;
	[SerializeField]
	private GameObject _exclusiveItemPrefab;
	[SerializeField]
	private GameObject leftArrowBtn;
	[SerializeField]
	private GameObject rightArrowBtn;
	[SerializeField]
	private CanvasGroup movieOverlay;
	[SerializeField]
	private Transform _medalRoot;
	[SerializeField]
	private Transform _medalDisplayRoot;
	[SerializeField]
	private GridLayoutGroup _gridlayout;
	[SerializeField]
	private GameObject _shareBtnGo;
	[SerializeField]
	private GameObject _saveBtnGo;
	[SerializeField]
	private GameObject _copyBtnGo;
	[SerializeField]
	private Transform _hologramMsg;
	[SerializeField]
	private ResourceUnloader _holoResourceUnloader;
	[SerializeField]
	private ResourceUnloader _medalResourceUnloader;
	[SerializeField]
	private GameObject _hologramTapText;
	
	[SerializeField]
	private PanelAlpha _panelAlpha;

	private CanvasGroup _hologramCG;
	private Button _shareBtn;
	private Button _saveBtn;

	/// <summary>
	/// Index of the shown entry in _collectibleItems. It is -1 after OnAlpaOut until GoToItem runs
	/// again.
	/// </summary>
	private int _indexItem;
	/// <summary>
	/// Carousel transition state from the previous frame, so Update can detect the frame on which a
	/// swipe finishes.
	/// </summary>
	private bool _wasTransitioning;
	/// <summary>
	/// Set by the arrow handlers, which already update the item, so that Update does not handle the
	/// same change a second time when a transition ends.
	/// </summary>
	private bool _isArrowsClicked;

	private bool _isPlayingVideo;

	private void Start()
	{
		_hologramCG = _hologramMsg.transform.parent.GetComponent<CanvasGroup>();

		_shareBtn = _shareBtnGo.GetComponent<Button>();
		_saveBtn = _saveBtnGo.GetComponent<Button>();

		StartCoroutine(OnDelay());
	}

	private void OnEnable()
	{
		_panelAlpha.OnAlphaOut += OnAlpaOut;
	}

	private void OnDisable()
	{
		_panelAlpha.OnAlphaOut -= OnAlpaOut;
	}

	/// <summary>
	/// Runs after the panel fades out. It sends the same true value the pin case sends and empties
	/// the list, so Update and CurrentUnlockedPin see a count of zero.
	/// </summary>
	private void OnAlpaOut()
	{
		if (OnOverwriteShare != null)
		{
			OnOverwriteShare(true);
		}
		
		_indexItem = -1;
		_collectibleItems.Clear();
	}

	private IEnumerator OnDelay()
	{
		yield return null;

		_medalDisplayRoot.SetParent(_carousel.transform, false);
	}

	/// <summary>
	/// Turns the medal of a pin entry on or off and ignores other entries. The medal is fetched by
	/// the list index. That index lines up because pins lead the list and UpdateChildOrder adds
	/// their medals to the display root in the same order, provided each pin found a medal there.
	/// </summary>
	private void UpdateMedal(int index, bool disable)
	{
		UnlockedPin pin = _collectibleItems[index] as UnlockedPin;

		if (pin != null)
		{
			Medal3D medal = _medalDisplayRoot.GetChild(index).GetComponent<Medal3D>();

			if (disable)
			{
				pin.EnableLoader(true);
				medal.DeactivateGyro();
				medal.RemoveDisplay(ref _medalResourceUnloader);
			}
			else
			{
				pin.EnableLoader(false);
				medal.ActivateGyro();
				medal.Display(ref _medalResourceUnloader);
			}

			// The pin's button responds only while its medal is displayed.
			pin.EnableButton(!disable);
		}
	}

	private void Update()
	{
		if (_collectibleItems.Count > 0)
		{
			if (_collectibleItems[_indexItem] is UnlockedPin)
			{
				// Share and save stay disabled while the hologram overlay is visible. They become
				// usable once its alpha has dropped to 0.1 or less.
				_shareBtn.enabled = _hologramCG.alpha <= 0.1f;
				_saveBtn.enabled = _hologramCG.alpha <= 0.1f;
			}
		}

		// Acts on the first frame after a carousel transition ends. A swipe changes the carousel's
		// page without going through the arrow handlers, so the previous medal is switched off and
		// the data is refreshed here.
		if (_wasTransitioning && !_carousel.IsTransitioning)
		{
			if (_indexItem != _carousel.CurrentPage)
			{
				if (!_isArrowsClicked)
				{
					_collectibleItems[_indexItem].EnableNewlyPinLabel(false);

					UpdateMedal(_indexItem, true);

					UpdateItemData(_carousel.CurrentPage);

					if (OnChangedItem != null)
					{
						OnChangedItem();
					}
				}
				// Reset whenever an ended transition lands on a different page, so later swipes
				// are handled here again.
				_isArrowsClicked = false;
			}
		}
		_wasTransitioning = _carousel.IsTransitioning;
	}

	private void AddUnlockedItem(string characterName)
	{
		_itemNames.Add(characterName);
	}

	private void AddExclusiveItem(string exclusiveName)
	{
		// Exclusives are inserted at the front. Because InitPinLabels walks them in reverse, they
		// end up in their original order ahead of the pin names.
		_itemNames.Insert(0, exclusiveName);
	}
	
	/// <summary>
	/// Rebuilds the view hierarchy in list order. All 2D items are detached and reattached to
	/// _2DRoot, every medal goes back to _medalRoot, and each pin pulls the first medal whose
	/// character and faction match into _medalDisplayRoot.
	/// </summary>
	private void UpdateChildOrder()
	{
		_2DRoot.transform.DetachChildren();

		while (_medalDisplayRoot.childCount > 0)
		{
			Transform medalT = _medalDisplayRoot.GetChild(0);
			medalT.SetParent(_medalRoot, false);
		}

		for (int i = 0; i < _collectibleItems.Count; i++)
		{
			_collectibleItems[i].transform.SetParent(_2DRoot.transform);

			UnlockedPin pin = _collectibleItems[i] as UnlockedPin;

			if (pin != null)
			{
				pin.EnableLoader(true);
				for (int j = 0; j < _medalRoot.childCount; j++)
				{
					Medal3D medal = _medalRoot.GetChild(j).GetComponent<Medal3D>();
					// The gyro of each scanned medal is turned off, and UpdateMedal turns the
					// current one back on.
					medal.DeactivateGyro();
					if (medal.CheckCharacter(pin.Item.characterName, pin.Item.factionName))
					{
						medal.transform.SetParent(_medalDisplayRoot, false);
						// Each medal sits one grid cell further right than the one before. With
						// cellSize.x 200 and spacing.x 20, the third medal (childCount 3) lands at
						// x = 220 * 2 = 440.
						medal.transform.localPosition = Vector3.right * ((_gridlayout.cellSize.x + _gridlayout.spacing.x) * (_medalDisplayRoot.childCount-1));
						break;
					}
				}
			}
		}
	}

	private void InitPinLabels()
	{
		// check for all unlocked pins
		_itemNames.Clear();

		// Unlocked pins first as we concat the two lists together and by default, exclusive items always go first
		foreach(KeyValuePair<string, List<CollectibleData.CollectibleItem>> pin in CollectibleData.Pins)
		{
			for (int i = 0; i < pin.Value.Count; i++)
			{
				if (pin.Value[i].isUnlocked)
				{
					AddUnlockedItem(pin.Value[i].characterName);
				}
			}
		}

		// check for all exclusive items
		IEnumerable<KeyValuePair<CollectibleData.ExclusivseType, CollectibleData.ExclusiveData>> items = CollectibleData.Exclusives.Reverse();
		foreach (KeyValuePair<CollectibleData.ExclusivseType, CollectibleData.ExclusiveData> item in items)
		{
			if (item.Value.isUnlocked)
			{
				AddExclusiveItem(item.Value.iconName.ToString());
			}
		}
	}

	/// <summary>
	/// Entry point for initiating the panel
	/// </summary>
	/// <param name="characterName">Character name.</param>
	public void GoToItem(string characterName)
	{
		characterName = CollectibleData.GetCharacterNameFromPrefab(characterName);

		InitPinLabels();

		// The old entries are dropped from the list before it is rebuilt. Their GameObjects were
		// registered with _medalResourceUnloader when they were created.
		_collectibleItems.Clear();
		// Iterate all unlocked items, create items, and setup corresponding display
		for (int i = 0; i < _itemNames.Count; ++i)
		{
			// CreateItem appends exclusives but inserts pins at index 0. So names [E1, E2, P1, P2]
			// become items [P2, P1, E1, E2]: the pins come first in reverse order, then the
			// exclusives.
			CreateItem(_itemNames[i], CollectibleData.GetFactionByCharacterName(_itemNames[i]));
		}

		// The last matching entry wins, since the loop does not stop on a match.
		int foundIndex = -1;
		// search for the corresponding unlocked item
		for (int i = 0; i < _collectibleItems.Count; ++i)
		{
			UnlockedPin unlockedPin = _collectibleItems[i] as UnlockedPin;
			ExclusiveItem exclusiveItem = _collectibleItems[i] as ExclusiveItem;

			if (unlockedPin != null)
			{
				if (unlockedPin.Item.characterName == characterName)
				{
					foundIndex = i;
				}
			}
			else
			{
				UnityEngine.Debug.Log(characterName);
				// Exclusive names are compared after spaces become underscores, so "a b" matches
				// an icon named a_b.
				if (exclusiveItem.ExclusiveData.iconName.ToString() == characterName.Replace(" ", "_"))
				{
					foundIndex = i;
				}
			}
		}

		// The hierarchy must be rebuilt before UpdateItemData, which looks up medals in
		// _medalDisplayRoot by index.
		UpdateChildOrder();

		UpdateItemData(foundIndex);
	}

	/// <summary>
	/// Init and configures the proper item view, 2d or 3d
	/// </summary>
	/// <param name="itemName">Item name.</param>
	private void CreateItem(string itemName, string faction)
	{
		// A name that maps to an exclusive type gets the exclusive prefab and is appended. Any
		// other name is treated as a pin of the given faction and is inserted at the front.
		CollectibleData.ExclusivseType exclusiveType = CollectibleData.GetExclusivseTypeByName(itemName);
		if (exclusiveType != CollectibleData.ExclusivseType.NONE)
		{
			GameObject go = (GameObject)GameObject.Instantiate(_exclusiveItemPrefab, Vector3.zero, Quaternion.identity);
			go.name = itemName;
			ExclusiveItem exclusiveItem = go.GetComponent<ExclusiveItem>();
			exclusiveItem.ExclusiveData = CollectibleData.GetExclusiveByName(exclusiveType);

			if (exclusiveItem.ExclusiveData.isVideo)
			{
				Sprite sprite = Service<AssetLoader_Images>.I.GetRewardSpriteByName(itemName.ToLower());
				Image img = go.transform.GetChild(0).GetComponent<Image>();
				img.overrideSprite = sprite;

				// Video items are clickable only when the current language is neither ko nor ja.
				// Otherwise they show just the reward sprite.
				if (Language.Current != "ko" && Language.Current != "ja")
				{
					Button btn = go.GetComponent<Button>();
					btn.onClick.AddListener(() => {

						(Service<AudioService>.I as SolviBexAudioService).PlayButtonClick();

						PlayVideo(exclusiveItem.ExclusiveData.localAssetPath);
					});
				}
			}
			else
			{
				go.transform.GetChild(0).gameObject.SetActive(false);

				AnimatedSprite animLoader = go.GetComponentInChildren<AnimatedSprite>(true);

				animLoader.gameObject.SetActive(true);

				bool isNextFrame = true;
				int frameCount = 0;
				List<Sprite> frames = new List<Sprite>();
				string filepath = "";
				Sprite frame;
				// Frames load as the sequence path plus 0.png, 1.png and so on, until one is
				// missing. The numbering must have no gaps, and a missing frame 0 leaves an empty
				// animation.
				while (isNextFrame)
				{
					filepath = exclusiveItem.ExclusiveData.emojiSequencesPath + frameCount;
					frame = Service<LoaderService>.I.LoadFromBundle<Sprite>(filepath + ".png", "solvibex_assets");
					if (frame == null)
					{
						break;
					}

					frames.Add(frame);
					// Each frame is registered with _medalResourceUnloader, as the item GameObject
					// is below.
					_medalResourceUnloader.AddAsset(frame);
					frameCount++;
				}

				animLoader.Frames = frames.ToArray();
			}
			_medalResourceUnloader.AddGoAsset(go);
			_collectibleItems.Add(exclusiveItem);
		}
		else
		{
			GameObject go = (GameObject)GameObject.Instantiate(_unlockedPinPrefab, Vector3.zero, Quaternion.identity);
			go.name = itemName;
			UnlockedPin unlockedPin = go.GetComponent<UnlockedPin>();
			unlockedPin.Item = CollectibleData.GetCollectibleItemByName(itemName, faction);
			// Pins of the HIDDEN_BONUS_PINS faction get no click handler, so they never open the
			// hologram.
			if (faction != "HIDDEN_BONUS_PINS")
			{
				Button btn = go.GetComponent<Button>();
				btn.onClick.AddListener(() => {
					// Taps made during a carousel transition are ignored.
					if (_carousel.IsTransitioning)
					{
						return;
					}

					OnCollectiblePressed();

					// The hologram's first four children get the faction, the character name, the
					// bio and a thumbnail. Keys turn spaces into underscores, so faction "A B"
					// reads FACTION_A_B and item "C D" reads C_D_CHARACTER and C_D_BIO.
					_hologramMsg.GetChild(0).GetComponent<Text>().text = Service<StringService>.I.Get("FACTION_" + faction.Replace(' ', '_'));
					_hologramMsg.GetChild(1).GetComponent<Text>().text = Service<StringService>.I.Get(itemName.Replace(' ', '_') + "_CHARACTER");
					_hologramMsg.GetChild(2).GetComponent<Text>().text = Service<StringService>.I.Get(itemName.Replace(' ', '_') + "_BIO");

					Sprite sprite = Service<AssetLoader_Images>.I.GetHoloThumbSpriteByName(itemName);
					_hologramMsg.GetChild(3).GetComponent<Image>().overrideSprite = sprite;

					// The thumbnail is registered with the hologram unloader, not the medal one.
					_holoResourceUnloader.AddAsset(sprite);

					(Service<AudioService>.I as SolviBexAudioService).PlayHologramOpen();
				});
			}
			_medalResourceUnloader.AddGoAsset(go);
			_collectibleItems.Insert(0, unlockedPin);
		}
	}

	/// <summary>
	/// Marks the entry as seen in CollectibleData: a pin by its character and faction, an exclusive
	/// by its icon name.
	/// </summary>
	private void CheckForItemsSeen(BaseItem baseItem)
	{
		UnlockedPin pin = baseItem as UnlockedPin;
		ExclusiveItem exclusiveItem = baseItem as ExclusiveItem;

		if (pin != null)
		{
			CollectibleData.SetIsPinSeen(pin.Item.characterName, pin.Item.factionName);
		}
		else
		{
			CollectibleData.SetIsExclusiveSeen(exclusiveItem.ExclusiveData.iconName.ToString());
		}
	}

	/// <summary>
	/// Helper to update state based on which item is active
	/// </summary>
	/// <param name="collectibleIndex">Collectible index.</param>
	private void UpdateItemData(int collectibleIndex)
	{
		// Ignored while the carousel is moving. The swipe path in Update calls it only after the
		// transition ends.
		if (_carousel.IsTransitioning)
		{
			return;
		}

		_indexItem = collectibleIndex;

		UnlockedPin pin = _collectibleItems[_indexItem] as UnlockedPin;
		ExclusiveItem exclusiveItem = _collectibleItems[_indexItem] as ExclusiveItem;

		int i = 0;
		for (i = 0; i < labels.Count; ++i)
		{
			// labels and TriggerData.FactionNames are matched by index. Only the label at the
			// pin's faction position is shown, and every label is hidden for exclusives.
			labels[i].SetActive(pin != null && TriggerData.FactionNames[i] == pin.Item.factionName);
		}

		if (pin != null)
		{
			characterText.text = Service<StringService>.I.Get(pin.Item.characterName.Replace(' ', '_') + "_CHARACTER");
			if (pin.Item.factionName != "HIDDEN_BONUS_PINS")
			{
				factionText.text = Service<StringService>.I.Get("FACTION_" + pin.Item.factionName.Replace(' ', '_'));

				_hologramTapText.SetActive(true);
			}
			else
			{
				factionText.text = string.Empty;

				_hologramTapText.SetActive(false);
			}
				


			// The "new" label is set from the seen flag before CheckForItemsSeen records the
			// visit, so it shows on the first visit only.
			pin.EnableNewlyPinLabel(!CollectibleData.IsPinSeen(pin.Item.characterName, pin.Item.factionName));
			CheckForItemsSeen(pin);
		}
		else
		{
			characterText.text = Service<StringService>.I.Get(exclusiveItem.ExclusiveData.iconName.ToString());
			factionText.text = string.Empty;
			exclusiveItem.EnableNewlyPinLabel(!CollectibleData.IsExclusiveSeen(exclusiveItem.ExclusiveData.iconName.ToString()));
			CheckForItemsSeen(exclusiveItem);
			_hologramTapText.SetActive(false);
		}

		if (OnOverwriteShare != null)
		{
			// Listeners learn whether the current entry is a pin.
			OnOverwriteShare(pin != null);
		}

		_saveBtnGo.SetActive(pin != null || exclusiveItem == null);
		_shareBtnGo.SetActive(pin != null);
		_copyBtnGo.SetActive(false);
		// This assignment sets the save button's final state: visible for pins and for exclusives
		// that are not videos.
		_saveBtnGo.SetActive(pin != null || (exclusiveItem != null && !exclusiveItem.ExclusiveData.isVideo));

		// Update index
		counterText.text = (_indexItem+1).ToString() + "/" + _collectibleItems.Count;
		_carousel.SetPage(_indexItem+1, false);
		_carousel.SetPageCount(_collectibleItems.Count);

		// Only the new entry's medal is switched on here. The arrow handlers and Update switch the
		// previous one off first.
		UpdateMedal(_indexItem, false);

		UpdateArrowBtns();
	}

	public void OnLeftArrowPressed()
	{
		if (_carousel.IsTransitioning)
		{
			return;
		}

		_isArrowsClicked = true;

		// The outgoing medal is switched off before the index moves.
		UpdateMedal(_indexItem, true);

		_indexItem--;
		// At the first item the index is clamped back to 0, and the method returns without
		// refreshing data or raising OnChangedItem.
		if (_indexItem < 0)
		{
			_indexItem = 0;
			return;
		}

		UpdateItemData(_indexItem);

		if (OnChangedItem != null)
		{
			OnChangedItem();
		}
	}
	
	public void OnRightArrowPressed()
	{
		if (_carousel.IsTransitioning)
		{
			return;
		}

		_isArrowsClicked = true;

		UpdateMedal(_indexItem, true);

		_indexItem++;
		// At the last item the index is clamped back to Count - 1, and the method returns without
		// refreshing data or raising OnChangedItem.
		if (_indexItem > _collectibleItems.Count - 1)
		{
			_indexItem = _collectibleItems.Count - 1;
			return;
		}
		
		UpdateItemData(_indexItem);

		if (OnChangedItem != null)
		{
			OnChangedItem();
		}
	}
	
	/// <summary>
	/// The left arrow shows when an earlier entry exists and the right arrow when a later one does.
	/// A single entry hides both.
	/// </summary>
	public void UpdateArrowBtns()
	{
		leftArrowBtn.SetActive (_indexItem > 0);
		rightArrowBtn.SetActive (_indexItem < (_collectibleItems.Count - 1));
	}

	/// <summary>
	/// For a pin, its download sprite is loaded into MediaPinSprite before the photo share is
	/// raised. A non-video exclusive passes its local asset path instead, and a video exclusive
	/// does nothing.
	/// </summary>
	public void ButtonEvent_ShareClicked()
	{
		if (_collectibleItems[_indexItem] as UnlockedPin != null)
		{
			UnlockedPin unlockedPin = _collectibleItems[_indexItem] as UnlockedPin;
			string path = Service<AssetLoader_Images>.I.GetDownloadPinsByName(unlockedPin.Item.characterName);
			Service<AssetLoader_Images>.I.MediaPinSprite = Service<LoaderService>.I.LoadFromBundle<Sprite>(path, "solvibex_assets");

			if (OnSharePhotoItemPressed != null)
			{
				OnSharePhotoItemPressed();
			}
		}
		else if (_collectibleItems[_indexItem] as ExclusiveItem != null)
		{
			ExclusiveItem item = _collectibleItems[_indexItem] as ExclusiveItem;
			if (!item.ExclusiveData.isVideo)
			{
				string gifPath = item.ExclusiveData.localAssetPath;
				UnityEngine.Debug.Log("sharing gif at path: " + gifPath);
				if (OnShareGifItemPressed != null)
				{
					OnShareGifItemPressed(gifPath);
				}
			}
		}
	}

	/// <summary>
	/// Same dispatch as sharing, but it raises the save delegates.
	/// </summary>
	public void ButtonEvent_SaveClicked()
	{
		if (_collectibleItems[_indexItem] as UnlockedPin != null)
		{
			UnlockedPin unlockedPin = _collectibleItems[_indexItem] as UnlockedPin;
			string path = Service<AssetLoader_Images>.I.GetDownloadPinsByName(unlockedPin.Item.characterName);
			Service<AssetLoader_Images>.I.MediaPinSprite = Service<LoaderService>.I.LoadFromBundle<Sprite>(path, "solvibex_assets");

			if (OnSavePhotoItemPressed != null)
			{
				OnSavePhotoItemPressed();
			}
		}
		else if (_collectibleItems[_indexItem] as ExclusiveItem != null)
		{
			ExclusiveItem item = _collectibleItems[_indexItem] as ExclusiveItem;
			if (!item.ExclusiveData.isVideo)
			{
				if (OnSaveGifItemPressed != null)
				{
					OnSaveGifItemPressed(item.ExclusiveData.localAssetPath);
				}
			}
		}
	}

	private void PlayVideo(string path)
	{
		// The flag stops a second tap from starting another playback until PlayMovieRoutine clears
		// it.
		if (_isPlayingVideo)
		{
			return;
		}

		_isPlayingVideo = true;

		StartCoroutine(PlayMovieRoutine(path));
	}

	private IEnumerator PlayMovieRoutine(string path)
	{
		// Alpha rises by the frame time each frame, so the overlay fades in over about one second.
		while(movieOverlay.alpha < 1.0f)
		{
			movieOverlay.alpha += Time.deltaTime;
			yield return null;
		}

		// Rotation is allowed while the movie plays, and portrait is restored afterwards.
		Screen.orientation = ScreenOrientation.AutoRotation;
		yield return null;
		
		string assetName = path + ".bytes";
		string filenameToSave = path.Replace("movies/", string.Empty);
		string videoPath = string.Empty;
		bool loaded = false;
		Service<LoaderService>.I.SaveFromBundleAsync(assetName, "solvibex_assets", filenameToSave, (string savedPath) => {
			videoPath = savedPath;
			loaded = true;
		});

		while(!loaded)
		{
			yield return null;
		}
		
		videoPath = "file:///" + videoPath;
		Handheld.PlayFullScreenMovie(videoPath, Color.black, FullScreenMovieControlMode.Minimal, FullScreenMovieScalingMode.AspectFit);
		yield return null;
		
		Screen.orientation = ScreenOrientation.Portrait;

		// After a short pause the overlay fades out the same way, and only then is playback
		// allowed again.
		yield return new WaitForSeconds(0.25f);

		while(movieOverlay.alpha > 0.0f)
		{
			movieOverlay.alpha -= Time.deltaTime;
			yield return null;
		}

		_isPlayingVideo = false;
	}
}
}
