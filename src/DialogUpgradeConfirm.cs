/*
 * Shows an upgrade from level to level + 1 with the changed values, in two modes: Show asks for
 * confirmation with a cost and Yes/No buttons, and ShowUpgradeFinish reports a finished upgrade
 * with only an OK button and no cost. The Yes and No handlers and callId are stored before the
 * dialog opens and handed back on the matching click, so one handler can tell several requests
 * apart by callId.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class DialogUpgradeConfirm : Dialog
{
    public interface IDialogUpgradeConfirmYesHandler
	{
		void OnYes(string callId);
	}

	public interface IDialogUpgradeConfirmNoHandler
	{
		void OnNo(string callId);
	}

	private IDialogUpgradeConfirmYesHandler cby = null;
	private IDialogUpgradeConfirmNoHandler cbn = null;
	/// <summary>
	/// Passed back to OnYes or OnNo so the handler can tell which request is being answered.
	/// </summary>
	private string cid;
	public static DialogUpgradeConfirm main = null;
	public GameObject goTextFrom;
	public GameObject goTextTo;
	public GameObject goFormUpgradeContent;
	public GameObject goTextMoney;
	public GameObject goImageMoney;
	public GameObject goTextFinishInfo;
	public GameObject buttonOK;
	public GameObject buttonYes;
	public GameObject buttonNo;

	public override void Start()
	{
		base.Start();
		main = this;
	}
	/// <summary>
	/// Hides before calling back. Without a handler the click only closes the dialog.
	/// </summary>
	public void ClickYes()
	{
		Hide();
		if (cby != null)
		{
			cby.OnYes(cid);
		}
	}
	public void ClickNo()
	{
		Hide();
		if (cbn != null)
		{
			cbn.OnNo(cid);
		}
	}
	/// <summary>
	/// The handlers and callId are stored even when the base Show returns false; in that case none
	/// of the text or buttons are updated.
	/// </summary>
	public void Show(int level, int cost, List<string> listLabels, List<string> listValues, List<string> listNewValues, IDialogUpgradeConfirmYesHandler cby = null, string callId = "", IDialogUpgradeConfirmNoHandler cbn = null)
	{
		this.cby = cby;
		this.cbn = cbn;
		this.cid = callId;
		if(!this.Show())
		{
			return;
		}
		this.goTextFrom.GetComponent<Text>().text = level.ToString();
		this.goTextTo.GetComponent<Text>().text = (level + 1).ToString();
		this.goTextMoney.GetComponent<Text>().text = Util.FormatNumber(cost);
		goFormUpgradeContent.GetComponent<FormUpgradeContent>().SetData(listLabels, listValues, listNewValues);
		goTextMoney.SetActive(true);
		goImageMoney.SetActive(true);
		goTextFinishInfo.SetActive(false);
		buttonOK.SetActive(false);
		buttonYes.SetActive(true);
		buttonNo.SetActive(true);
	}
	public void ShowUpgradeFinish(int level, List<string> listLabels, List<string> listValues, List<string> listNewValues)
	{
		// Both handlers are cleared, so a Yes or No click after this calls nothing; cid keeps its
		// earlier value.
		cby = null;
		cbn = null;
		if (this.Show() == false)
		{
			return;
		}
		this.goTextFrom.GetComponent<Text>().text = level.ToString();
		this.goTextTo.GetComponent<Text>().text = (level + 1).ToString();
		goFormUpgradeContent.GetComponent<FormUpgradeContent>().SetData(listLabels, listValues, listNewValues);
		goTextMoney.SetActive(false);
		goImageMoney.SetActive(false);
		goTextFinishInfo.SetActive(true);
		buttonOK.SetActive(true);
		buttonYes.SetActive(false);
		buttonNo.SetActive(false);
	}
}
