/*
 * Lets the player pick an equipment for a work line. Show stores the work line and handler, hides
 * whichever of the factory or workshop dialog is open, and SetUI starts the ShowItems coroutine
 * that fills goContainer with one row per eligible equipment. Rows after the first fourteen are
 * placeholder objects, which ScrollValueChange swaps for full item rows as they near the screen
 * and swaps back once they move far off. A row click returns through OnSelect: invent lines report
 * at once with a count of 1, and produce lines first ask DialogSelectProduceNum for a count. Hide1
 * closes the dialog and reactivates the one Show hid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogSelectEquipmentDetail : Dialog, DialogSelectEquipmentDetailItem.IDialogSelectEquipmentDetailItemHandler, DialogSelectProduceNum.IDialogSelectProduceNumHandler
{
    /// <summary>
    /// Receives the chosen equipment id and count. Show sets it, and both OnSelect handlers call
    /// it, so it must be non-null before a row is chosen.
    /// </summary>
    private IDialogSelectEquipmentDetailHandler cb = null;
    /// <summary>
    /// Set in Start. DialogSelectEquipmentDetailItem.ShowDetail reaches this dialog through it.
    /// </summary>
    public static DialogSelectEquipmentDetail main;

    public GameObject prefabDialogSelectEquipmentDetailSpace;
    public GameObject prefabDialogSelectEquipmentDetailItem;
    public GameObject goContainer;

    public override void Start()
    {
        base.Start();
        main = this;

        // Calls Update once at start so the filter button states apply right away.
        Update();
    }

    public override void Update()
    {
        base.Update();

        // Each pending count forces one layout rebuild of the container per frame. A row's
        // ShowDetail sets it to 4, so the list reflows over several frames after that row grows.
        if (refreshCnt > 0)
        {
            refreshCnt--;
            StartCoroutine(GameHelper.UpdateLayout(goContainer.GetComponent<RectTransform>()));
        }

        // All three filter buttons are shown, then the button for the current filter is hidden.
        // Batch is checked before rare, and with neither flag set the show-all button is hidden.
        goButtonShowRare.SetActive(true);
        goButtonShowBatch.SetActive(true);
        goButtonShowAll.SetActive(true);

        if (bShowBatch)
        {
            goButtonShowBatch.SetActive(false);
        }
        else if (bShowRare)
        {
            goButtonShowRare.SetActive(false);
        }
        else
        {
            goButtonShowAll.SetActive(false);
        }
    }

    public GameObject goButtonShowBatch;
    public GameObject goButtonShowRare;
    public GameObject goButtonShowAll;
    /// <summary>
    /// Number of further frames in which Update rebuilds the container layout.
    /// </summary>
    public int refreshCnt=0;

    /// <summary>
    /// Filter flags. bShowBatch lists only equipment whose data has batch set, bShowRare lists only
    /// equipment without it, and with neither set everything is listed. The three Show methods
    /// below leave at most one of them true.
    /// </summary>
    bool bShowBatch = false;
    bool bShowRare = false;
    /// <summary>
    /// Each filter method sets the flags and calls SetUI, which restarts the list build from
    /// scratch.
    /// </summary>
    public void ShowBatch()
    {
        this.bShowBatch = true;
        this.bShowRare = false;
        SetUI();
    }

    public void ShowRare()
    {
        this.bShowBatch = false;
        this.bShowRare = true;
        SetUI();
    }

    public void ShowAll()
    {
        this.bShowBatch = false;
        this.bShowRare = false;
        SetUI();
    }

    /// <summary>
    /// Builds one row per frame; the frame rate is uncapped while building and set back to 30 at
    /// the end, or by Hide1 when it cuts the build short.
    /// </summary>
    IEnumerator ShowItems()
    {
        Application.targetFrameRate = -1;

        // Old rows are removed first, so a restarted build never appends to an earlier list.
        Util.ClearTransformChildren(goContainer.transform);

        int index = 0;

        if (workline.workLineType == WorkLine.WorkLineType.invent)
        {
            // Invent mode lists what GetAvailableInvent returns, skipping any id that already has
            // a line in GameData.main.listInventLines.
            List<string> availableInvent = GameHelper.GetAvailableInvent();
            index = 0;
            foreach (string eid in availableInvent)
            {
                bool bSkip = false;
                foreach (WorkLine line in GameData.main.listInventLines)
                {
                    if (line.equitmentId == eid)
                    {
                        bSkip = true;
                    }
                }

                if (bSkip)
                    continue;

                if (bShowBatch)
                {
                    if (!EquipmentHelper.GetEquipmentData(eid).batch)
                    {
                        continue;
                    }
                }

                if (bShowRare)
                {
                    if (EquipmentHelper.GetEquipmentData(eid).batch)
                    {
                        continue;
                    }
                }

                index++;
                // index is incremented before the test, so matching entries 1 to 14 get full item
                // rows and the 15th onward get placeholders. ScrollValueChange turns a placeholder
                // into a full row once it is scrolled near the screen.
                if (index < 15)
                {
                    DialogSelectEquipmentDetailItem go = Instantiate(prefabDialogSelectEquipmentDetailItem, goContainer.transform).GetComponent<DialogSelectEquipmentDetailItem>();
                    go.eid = eid;
                    go.showInventInfo = true;
                    go.showProduceInfo = false;
                    go.cb = this;
                    go.showQuestMark = GameHelper.IsQuestItem(eid, false);
                    go.bShowDetail = false;
                }
                else
                {
                    DialogSelectEquipmentDetailSpace space = Instantiate(prefabDialogSelectEquipmentDetailSpace, goContainer.transform).GetComponent<DialogSelectEquipmentDetailSpace>();
                    space.eid = eid;
                    space.showInventInfo = true;
                    space.showProduceInfo = false;
                    space.showQuestMark = GameHelper.IsQuestItem(eid, false);
                    space.bShowDetail = false;
                }
                // Yielding after each added row spreads the build over frames. Entries skipped by
                // a filter or the invent-line check do not yield.
                yield return null;
            }
        }
        else
        {
            // Produce mode lists what GetAvailableProduce returns for the line's store type, with
            // no invent-line check, and turns on showLeft for every row.
            List<string> availableProduce = GameHelper.GetAvailableProduce(workline.storeType);
            index = 0;
            foreach (string eid in availableProduce)
            {
                if (bShowBatch)
                {
                    if (!EquipmentHelper.GetEquipmentData(eid).batch)
                    {
                        continue;
                    }
                }

                if (bShowRare)
                {
                    if (EquipmentHelper.GetEquipmentData(eid).batch)
                    {
                        continue;
                    }
                }

                index++;
                if (index < 15)
                {
                    DialogSelectEquipmentDetailItem go = Instantiate(prefabDialogSelectEquipmentDetailItem, goContainer.transform).GetComponent<DialogSelectEquipmentDetailItem>();
                    go.eid = eid;
                    go.showInventInfo = false;
                    go.showProduceInfo = true;
                    go.cb = this;
                    go.showLeft = true;
                    go.bShowDetail = false;
                    go.showQuestMark = GameHelper.IsQuestItem(eid, false);
                }
                else
                {
                    DialogSelectEquipmentDetailSpace space = Instantiate(prefabDialogSelectEquipmentDetailSpace, goContainer.transform).GetComponent<DialogSelectEquipmentDetailSpace>();
                    space.eid = eid;
                    space.showInventInfo = false;
                    space.showProduceInfo = true;
                    space.showLeft = true;
                    space.showQuestMark = GameHelper.IsQuestItem(eid, false);
                    space.bShowDetail = false;
                }
                yield return null;
            }
        }

        Application.targetFrameRate = 30;
    }

    /// <summary>
    /// Runs on scroll. A row whose position.y is below -1500 or above Screen.height + 1500 becomes
    /// a placeholder, and a placeholder between -1000 and Screen.height + 1000 becomes a full row.
    /// In the band between the two limits a row keeps its current form, so small scrolls near a
    /// limit do not flip it back and forth.
    /// </summary>
    public void ScrollValueChange()
    {
        bool bNeedLayout = false;
        for (int i = 0; i < goContainer.transform.childCount; i++)
        {
            Transform child = goContainer.transform.GetChild(i);
            if (child.position.y < -1500 || child.position.y > Screen.height + 1500)
            {
                DialogSelectEquipmentDetailItem item = child.GetComponent<DialogSelectEquipmentDetailItem>();
                if (item != null)
                {
                    // The placeholder copies every display setting of the row, so an identical
                    // full row can be rebuilt from it later.
                    GameObject go = Instantiate(prefabDialogSelectEquipmentDetailSpace, goContainer.transform);
                    DialogSelectEquipmentDetailSpace space = go.GetComponent<DialogSelectEquipmentDetailSpace>();
                    space.eid = item.eid;
                    space.showInventInfo = item.showInventInfo;
                    space.showProduceInfo = item.showProduceInfo;
                    space.showLeft = item.showLeft;
                    space.showQuestMark = item.showQuestMark;
                    space.bShowDetail = item.bShowDetail;
                    // Inserting at i pushes the old child to i+1, and DestroyImmediate removes it
                    // at once. Index i then holds the replacement, childCount is unchanged, and
                    // the next pass of the loop reaches the next original row.
                    go.transform.SetSiblingIndex(i);
                    bNeedLayout = true;

                    // The placeholder's image is hidden and it takes the old row's size, so it
                    // keeps the same space in the layout without drawing anything.
                    go.GetComponent<Image>().enabled = false;
                    go.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(child.GetComponent<RectTransform>().sizeDelta.x, child.GetComponent<RectTransform>().sizeDelta.y);

                    DestroyImmediate(child.gameObject);
                }
            }
            else if (child.position.y > -1000 && child.position.y < Screen.height + 1000)
            {
                DialogSelectEquipmentDetailSpace space = child.GetComponent<DialogSelectEquipmentDetailSpace>();
                if (space != null)
                {
                    // Placeholders hold no handler, so cb is set again here. Without it the
                    // rebuilt row would ignore clicks.
                    GameObject go = Instantiate(prefabDialogSelectEquipmentDetailItem, goContainer.transform);
                    DialogSelectEquipmentDetailItem item = go.GetComponent<DialogSelectEquipmentDetailItem>();
                    item.eid = space.eid;
                    item.showInventInfo = space.showInventInfo;
                    item.showProduceInfo = space.showProduceInfo;
                    item.cb = this;
                    item.showLeft = space.showLeft;
                    item.showQuestMark = space.showQuestMark;
                    item.bShowDetail = space.bShowDetail;
                    go.transform.SetSiblingIndex(i);
                    bNeedLayout = true;
                    go.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(child.GetComponent<RectTransform>().sizeDelta.x, child.GetComponent<RectTransform>().sizeDelta.y);

                    DestroyImmediate(child.gameObject);
                }
            }
        }
        // One layout rebuild covers every swap made in this pass.
        if (bNeedLayout)
        {
            StartCoroutine(GameHelper.UpdateLayout(goContainer.GetComponent<RectTransform>()));
        }
    }

    /// <summary>
    /// Does nothing until Show has set a work line. StopAllCoroutines halts a build still in
    /// progress, so changing the filter partway through does not leave two builds adding rows to
    /// the container.
    /// </summary>
    public override void SetUI()
    {
        base.SetUI();

        if (workline == null)
        {
            return;
        }

        StopAllCoroutines();

        StartCoroutine(ShowItems());
    }

    /// <summary>
    /// Hides the factory dialog if it is showing, otherwise the workshop dialog if that is showing,
    /// and records which one in isFac for Hide1. If neither is showing, isFac keeps its earlier
    /// value. The filters are reset to show all before Show(false) displays the dialog.
    /// </summary>
    public void Show(WorkLine workline, IDialogSelectEquipmentDetailHandler cb = null)
    {
        this.cb = cb;
        this.workline = workline;

        if (DialogFactory.main.isShow)
        {
            DialogFactory.main.gameObject.SetActive(false);
            isFac = true;
        }
        else if (DialogWorkshop.main.isShow)
        {
            DialogWorkshop.main.gameObject.SetActive(false);
            isFac = false;
        }
        bShowRare = bShowBatch = false;


        Show(false);
    }

    /// <summary>
    /// True when Show hid the factory dialog. Hide1 reactivates the factory dialog when it is true
    /// and the workshop dialog when it is false.
    /// </summary>
    bool isFac = false;
    public void Select()
    {

    }
    WorkLine workline = null;
    /// <summary>
    /// Handles a row click. For an invent line the choice is reported with a count of 1, and the
    /// dialog closes, only when GameHelper.CheckInvent passes; otherwise nothing happens. For a
    /// produce line the count dialog opens with this dialog as its handler, and its answer arrives
    /// in the second OnSelect below.
    /// </summary>
    void DialogSelectEquipmentDetailItem.IDialogSelectEquipmentDetailItemHandler.OnSelect(string equipmentId)
    {
        if (workline == null)
        {
            return;
        }

        if (workline.workLineType == WorkLine.WorkLineType.invent)
        {
            if (GameHelper.CheckInvent(equipmentId))
            {
                cb.OnSelectedEquipment(equipmentId, 1);
                Hide1();
            }
        }
        else
        {
            DialogSelectProduceNum.main.Show(equipmentId, workline, this);
        }
    }

    /// <summary>
    /// The dialog is closed and the hidden dialog restored before the handler hears of the choice.
    /// </summary>
    void DialogSelectProduceNum.IDialogSelectProduceNumHandler.OnSelect(string equipmentId, int num)
    {
        Hide1();
        cb.OnSelectedEquipment(equipmentId, num);

    }

    /// <summary>
    /// Besides hiding the dialog, this stops any unfinished ShowItems build and restores the frame
    /// rate of 30 that ShowItems would have set at its end.
    /// </summary>
    public void Hide1()
    {
        Hide();
        StopAllCoroutines();
        Application.targetFrameRate = 30;

        if (isFac)
        {
            DialogFactory.main.gameObject.SetActive(true);
        }
        else
        {
            DialogWorkshop.main.gameObject.SetActive(true);
        }
    }
    public interface IDialogSelectEquipmentDetailHandler
    {
        void OnSelectedEquipment(string id, int num);
    }
}
