/*
 * Keeps one card of a horizontal strip centered. It snaps after a drag ends, when a card is
 * requested by its VideoData, or when a debug key is pressed. Refresh rebuilds the list of active
 * children of ItemContainer on enable, on start, on data load and before each nearest search. At
 * the end of a drag, a fast wide swipe steps one card, and any other drag picks the nearest card.
 * The Snap coroutine then eases ItemContainer to the card's negated position, records the card as
 * current and notifies its CollectibleCard, while Snapping makes any snap requested mid-move do
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
    public List<Transform> Children;
    /// <summary>
    /// This is the card the last finished snap landed on. A swipe steps from its index, or from
    /// index 0 when it is no longer in Children.
    /// </summary>
    RectTransform current;
    public RectTransform ItemContainer;

    public bool Dragging = false;
    public bool Snapping = false;

    Vector2 pointerStartPos;
    float pointerStartTime;

    DataProvider provider;

    ScrollRect scroller;

    public AudioSource source;
    public AudioClip snapSound;

    int currentScreen = 0;

    public float SnapTime = 0.25f;

    public void OnBeginDrag(PointerEventData eventData) {
        Dragging = true;
        pointerStartPos = eventData.position;
        pointerStartTime = eventData.clickTime;
    }

    public void OnDrag(PointerEventData eventData) {
    }

    public void OnEndDrag(PointerEventData eventData) {
        Dragging = false;

        Transform toSnap = null;
        float timeDif = eventData.clickTime - pointerStartTime;
        float posDif = eventData.position.x - pointerStartPos.x;

        // A swipe counts only when the pointer moved more than a fifth of the screen width within
        // one second. For example, on a 1080-pixel-wide screen a drag of -300 passes the 216
        // threshold.
        if (Mathf.Abs(posDif) > Screen.width * 0.2f && timeDif < 1f) {
            int selectedIndex = 0;
            for(int i = 0; i < Children.Count; i++) {
                if(Children[i] == current)
                    selectedIndex = i;
            }
            // Dragging left gives a negative difference and moves to the next card, while dragging
            // right moves to the previous one. At either end toSnap stays null and the nearest
            // card is used instead.
            if(posDif < 0) {
                if(selectedIndex + 1 < Children.Count)
                    toSnap = Children[selectedIndex + 1];
            } else {
                if (selectedIndex - 1 >= 0) //lower than first
                    toSnap = Children[selectedIndex - 1];
            }
        }
        if (toSnap == null) {
            toSnap = GetNearest();
        }
        SnapTo((RectTransform)toSnap);
    }

    void Awake() {
        provider = DataProvider.Instance;
        source = GetComponent<AudioSource>();
        provider.Loaded += Refresh;
    }

    private void OnDestroy() {
        if(provider != null) 
            provider.Loaded -= Refresh;
    }

    private void OnEnable() {
        Refresh();
    }

    /// <summary>
    /// Only active children are kept, in sibling order, so swipe indices skip hidden cards.
    /// </summary>
    public void Refresh() {
        Children = new List<Transform>();
        for (int i = 0; i < ItemContainer.transform.childCount; i++) {
            if(ItemContainer.transform.GetChild(i) != null && ItemContainer.transform.GetChild(i).gameObject != null && ItemContainer.transform.GetChild(i).gameObject.activeSelf)
                Children.Add(ItemContainer.transform.GetChild(i));
        }
    }

    void Start() {
        scroller = GetComponent<ScrollRect>();
        Refresh();
    }

    internal void SnapTo(VideoData data) {
        StartCoroutine(DoSnapTo(data));
    }

    /// <summary>
    /// The search starts after four frames have been yielded and stops at the first card whose
    /// CollectibleCard data is the requested one. It sends a view event for that card, and if
    /// nothing matches, nothing is snapped.
    /// </summary>
    IEnumerator DoSnapTo(VideoData card) {
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        foreach(Transform t in Children) {
            if (t == null || t.gameObject == null || !t.gameObject.activeSelf) continue;

            RectTransform child = (RectTransform)t;
            if(child == null)
                continue;
            if(child.gameObject.GetComponent<CollectibleCard>() != null && child.gameObject.GetComponent<CollectibleCard>().data == card) {
                SnapTo(child);
                RalvevikAnalyticsManager.sendCollectibleViewEvent(card.data.ID);
                yield break;
            }
        }
    }

    void Update() {
        // Keys 1 to 4 snap to the first four active cards by index.
        if(Input.GetKeyUp(KeyCode.Alpha1))
            StartCoroutine(Snap((RectTransform)Children[0]));
        if (Input.GetKeyUp(KeyCode.Alpha2))
            StartCoroutine(Snap((RectTransform)Children[1]));
        if (Input.GetKeyUp(KeyCode.Alpha3))
            StartCoroutine(Snap((RectTransform)Children[2]));
        if (Input.GetKeyUp(KeyCode.Alpha4))
            StartCoroutine(Snap((RectTransform)Children[3]));
    }

    /// <summary>
    /// Centering a card puts the container at the card's negated x, so the card whose negated x is
    /// closest to the container's x wins. For example, a container at -410 with cards at 0, 400 and
    /// 800 gives differences 410, 10 and 390 and picks the second. Returns null when Children is
    /// empty.
    /// </summary>
    Transform GetNearest() {
        Refresh();
        //find nearest
        float smallestDif = float.MaxValue;
        Transform nearest = null;
        float current = ItemContainer.transform.localPosition.x;
        foreach(Transform t in Children) {
            float dif = Mathf.Abs((-((RectTransform)t).transform.localPosition.x) - current);
            if (dif < smallestDif) {
                smallestDif = dif;
                nearest = t;
            }
        }
        return nearest;
    }

    /// <summary>
    /// The card moves with SmoothStep over SnapTime seconds, and the exact target is set afterward
    /// because the loop stops short of t reaching SnapTime. Only x is negated, so the container
    /// also takes the card's local y and z.
    /// </summary>
    IEnumerator Snap(RectTransform card) {
        if(card == null) yield break;
        if(Snapping) yield break;
        Snapping = true;
        Vector3 oldPos = ItemContainer.localPosition;
        Vector3 targetPos = card.localPosition;
        targetPos.x = -targetPos.x;
        for (float t = 0f; t < SnapTime; t += Time.deltaTime) {
            ItemContainer.localPosition = Vector3.Lerp(oldPos, targetPos, Mathf.SmoothStep(0f, 1f, t / SnapTime));
            yield return null;
        }
        source.clip = snapSound;
        source.Play();
        ItemContainer.localPosition = targetPos;
        current = card;
        Snapping = false;
        card.GetComponent<CollectibleCard>().Selected();
    }

    void SnapToNearest() {
        if (Snapping) return;

        RectTransform nearest = (RectTransform)GetNearest();
        Debug.Log("Nearest:" + nearest.name);
        StartCoroutine(Snap(nearest));
    }

    public void SnapTo(RectTransform card) {
        StartCoroutine(Snap(card));
    }
}
