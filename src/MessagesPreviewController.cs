/*
 * Keeps the scrolling list of mail preview rows in step with the mail list from the server,
 * matching rows to mails by id, and forwards row clicks and removals outward through its own
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ru.galnenex.narde;
using UnityEngine;
using UnityEngine.UI;


public class MessagesPreviewController : UITransitionComponent
{
    public GameObject MessagePreviewPrefab;
    public GameObject Content;
    public ScrollRect ScrollRect;
    public Text FeedbackBtnText;
    public Text RefreshBtnText;

    public event NardiController.DChanged OnMailSelected;
    public event NardiController.DChanged OnMailRemoved;
    public List<MailItemScript> Mails { get; private set; }

    protected override void InitText()
    {
        FeedbackBtnText.text = TextManager.GetString("FEEDBACK");
        RefreshBtnText.text = TextManager.GetString("REFRESH");
    }

    public void PopulateMessageList(MailModel[] list)
    {
        // Mails flagged self are dropped before any matching.
        list = list.Where(m => !m.self).ToArray();

        // Mails is created here on first use, so RemoveMessage needs a prior call; stale rows are
        // copied with ToArray first because RemoveMessage edits Mails.
        if (null == Mails) Mails = new List<MailItemScript>();
        // A mail no longer in the list (answered, read or deleted on the server) leaves it.
        foreach (var stale in Mails.Where(m => !list.Any(l => l.id == m.Model.id)).ToArray())
            RemoveMessage(stale.Model);

        // A listed id that already has a row gets it reactivated and moved to the end of Content
        // with its old model; a new id gets a fresh row. E.g. rows {1,2} and list {2,3}: row 1 was
        // destroyed above, row 2 is reused, row 3 is created.
        for (int i = 0; i < list.Length; i++)
        {
            var it = Mails.FirstOrDefault(m => m.Model.id == list[i].id);
            if (it == null)
                Mails.Add(InitContentElement(MessagePreviewPrefab, Content,list[i]));
            else
            {
                it.gameObject.SetActive(true);
                it.transform.SetParent(Content.transform, false);
            }
        }
    }
    /// <summary>
    /// Matches by MailModel.Equals; with no match, Remove does nothing and nothing is destroyed.
    /// </summary>
    public void RemoveMessage(MailModel mail)
    {
        var m = Mails.FirstOrDefault(msg => msg.Model.Equals(mail));
        Mails.Remove(m);
        if(null != m)
            Destroy(m.gameObject);
    }

    private MailItemScript InitContentElement(GameObject proto, GameObject content, MailModel im)
    {
        var go = Instantiate(proto);
        go.name = proto.name;
        go.transform.SetParent(content.transform, false);
        var mail = go.GetComponent<MailItemScript>();
        mail.parent = this;
        mail.InitItem(im);
        mail.GetComponent<Button>().onClick.AddListener(()=>
        {
            if (OnMailSelected != null)
                OnMailSelected(im);
        });

        mail.OnRemoved += (args) =>
        {
            if (OnMailRemoved != null)
                OnMailRemoved(args);
        };
        return mail;
    }
}
