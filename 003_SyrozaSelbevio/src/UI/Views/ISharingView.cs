/*
 * Defines what a sharing screen provides to its presenter. The view raises events for user
 * actions: cancel, copy, changing the share type, posting, editing the message, connecting
 * accounts, changing user and sending SMS. The presenter drives the view back through setters for
 * title, source details, button states and per-service messages.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Presenters;

using EventArgs = System.EventArgs;

namespace Syroza.Selbevio.UI.Views
{
    public interface ISharingView : IView
    {
        event EventHandler CancelActivated;
        event EventHandler CopyActivated;
        event EventHandler<CopyEventArgs> CopyFinished;
        /// <summary>
        /// A plain Action rather than an EventHandler, so handlers receive the sender and the newly
        /// chosen ShareType without any EventArgs.
        /// </summary>
        event Action<object, ShareType> ShareTypeChanged;
        event EventHandler PostActivated;
        event EventHandler TwitterMessageEdited;
        event EventHandler ConnectFacebookActivated;
        /// <summary>
        /// Carry the result of the account connections started by ConnectFacebook and
        /// ConnectTwitter, with a separate Failed event for each service.
        /// </summary>
        event EventHandler<FacebookLoggedInEventArgs> OnFacebookAuthorized;
        event EventHandler OnConnectFacebookFailed;
        event EventHandler<TwitterEventArgs> OnTwitterAuthorized;
        event EventHandler OnConnectTwitterFailed;
        event EventHandler ConnectTwitterActivated;
        event Action<object, Artist> UserChanged;
        event EventHandler SendSMSActivated;

        Source   ShareSource { get; set; }
        User     ShareUser   { get; set; }

        void SetTitle(string title);
        /// <summary>
        /// Fills the share-type picker with labeled types, and SetCurrentType selects one of them.
        /// </summary>
        void SetAvailableTypes(List<LabeledShareType> types);
        void SetCurrentType(ShareType type);
        void Close();
        void Copy(string text);
        void SetSourceUri(string uri);
        void SetCancelText(string text);
        void SetPostButtonVisible(bool visible);
        void SetPostButtonEnabled(bool enabled);
        /// <summary>
        /// Takes the remaining count as a string already formatted, so the counting and formatting
        /// happen before the call.
        /// </summary>
        void SetTwitterRemainingChars(string count);
        void SetCopyButtonEnabled(bool enabled);
        void SetFacebookShareState(ShareServiceState state);
        void SetTwitterShareState(ShareServiceState state);
        string FacebookMessage { get; set; }
        string TwitterMessage { get; set; }
        string SelbevioMessage { get; set; }
        void SetConnectFacebookLoading(bool loading);
        /// <summary>
        /// permissions are the permission names requested when connecting.
        /// </summary>
        void ConnectFacebook(string[] permissions);
        void SetSourceTitle(string title);
        void SetSourceSubtitle(string subtitle);
        void SetSourceHeaderTitle(string headerTitle);
        void SetSourceHeaderSubtitle(string headerSubtitle);
        void SetSourceIconUri(Uri uri);
        void ConnectTwitter();
        void SetConnectTwitterLoading(bool loading);
        /// <summary>
        /// CanSendSMS reports whether SendSMS can be offered. SendSMS takes the text to prefill.
        /// </summary>
        bool CanSendSMS { get; }
        void SendSMS(string initialText);
        void HideKeyboard();
    }

    /// <summary>
    /// A sharing view that also lists users to pick from, under a header. It raises
    /// UserFilterEdited with SearchEventArgs when the user filter is edited.
    /// </summary>
    public interface ISharingWithView : ISharingView, IListModelView<User>, IHeaderedView
    {
        event EventHandler<SearchEventArgs> UserFilterEdited;
    }
}
