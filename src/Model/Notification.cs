using System;
using System.Collections.Generic;

namespace NationalInstruments.SoftFrontPanel.Model
{
    /// <summary>
    /// A notification shown to the user.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Gets the title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets the text.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets whether the user may close the notification without choosing an action.
        /// </summary>
        bool AllowClose { get; }

        /// <summary>
        /// Gets the actions the user can choose, in display order.
        /// </summary>
        IReadOnlyList<INotificationAction> Actions { get; }
    }

    /// <summary>
    /// An action the user can choose in a notification.
    /// </summary>
    public interface INotificationAction
    {
        /// <summary>
        /// Gets the text of the action's button.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets what the action does.
        /// </summary>
        Action Action { get; }

        /// <summary>
        /// Gets whether choosing the action closes the modal dialog that shows the notification.
        /// </summary>
        bool DismissModalDialog { get; }
    }
}
