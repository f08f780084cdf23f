using NationalInstruments.Core;
using NationalInstruments.SoftFrontPanel.Model;
using NationalInstruments.SoftFrontPanel.Resources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
	/// <summary>
	/// A skinned version of WPF's <see cref="MessageBox"/>
	/// </summary>
	public class SkinnedMessageBox
	{
		/// <summary>
		/// Displays a message box that has an OK button and text. A specified owner window is
		/// given modal behavior.
		/// </summary>
		/// <param name="owner">
		/// A window that owns the message box.
		/// Being a owned window, the message box will be displayed in the top-left
		/// corner of the owner window.
		/// </param>
		/// <param name="message">A string that specifies the text to display.</param>
		/// <param name="allowClose">Whether the system buttons allow closing the MessageBox.</param>
		/// <returns>
		/// One of the <see cref="MessageBoxResult"/> values that specifies which message box
		/// button is clicked by the user. <see cref="MessageBoxResult.OK"/> is returned if
		/// the user clicks OK, <see cref="MessageBoxResult.Cancel"/> is returned if the user closes
		/// the message box using the Close button on the title bar.
		/// </returns>
		public static MessageBoxResult Show(Window owner, string message, bool allowClose = true)
		{
			return Show(owner, message, string.Empty, allowClose);
		}

		/// <summary>
		/// Displays a message box that has an OK button and text.
		/// </summary>
		/// <param name="owner">
		/// A window that owns the message box.
		/// Being a owned window, the message box will be displayed in the top-left
		/// corner of the owner window.
		/// </param>
		/// <param name="message">A string that specifies the text to display.</param>
		/// <param name="title">A string that specifies the title bar caption to display.</param>
		/// <param name="allowClose">Whether the system buttons allow closing the MessageBox.</param>
		/// <returns>
		/// One of the <see cref="MessageBoxResult"/> values that specifies which message box
		/// button is clicked by the user. <see cref="MessageBoxResult.OK"/> is returned if
		/// the user clicks OK, <see cref="MessageBoxResult.Cancel"/> is returned if the user closes
		/// the message box using the Close button on the title bar.
		/// </returns>
		public static MessageBoxResult Show(Window owner, string message, string title, bool allowClose = true)
		{
			return Show(owner, message, title, MessageBoxButton.OK, allowClose);
		}

		/// <summary>
		/// Displays a message box that has a message, title bar caption, and button specified.
		/// </summary>
		/// <param name="owner">
		/// A window that owns the message box.
		/// Being a owned window, the message box will be displayed in the top-left
		/// corner of the owner window.
		/// </param>
		/// <param name="message">A string that specifies the text to display.</param>
		/// <param name="title">A string that specifies the title bar caption to display.</param>
		/// <param name="messageBoxButton">
		/// A <see cref="MessageBoxButton"/> that specifies which button or buttons to display.
		/// </param>
		/// <param name="allowClose">Whether the system buttons allow closing the MessageBox</param>
		/// <returns>
		/// One of the <see cref="MessageBoxResult"/> values that specifies which message box
		/// button is clicked by the user.
		/// </returns>
		public static MessageBoxResult Show(
			Window owner,
			string message,
			string title,
			MessageBoxButton messageBoxButton,
			bool allowClose = true)
		{
			return Show(
				owner,
				message,
				title,
				messageBoxButton,
				Strings.OK,
				null,
				allowClose);
		}

		/// <summary>
		/// Displays a message box that has a message and button specified.
		/// </summary>
		/// <param name="owner">
		/// A window that owns the message box.
		/// Being a owned window, the message box will be displayed in the top-left
		/// corner of the owner window.
		/// </param>
		/// <param name="message">A string that specifies the text to display.</param>
		/// <param name="messageBoxButton">
		/// A <see cref="MessageBoxButton"/> that specifies which button or buttons to display.
		/// </param>
		/// <param name="allowClose">Whether the system buttons allow closing the MessageBox</param>
		/// <returns>
		/// One of the <see cref="MessageBoxResult"/> values that specifies which message box
		/// button is clicked by the user. <see cref="MessageBoxResult.OK"/> is returned if
		/// the user clicks OK, <see cref="MessageBoxResult.Cancel"/> is returned if the user closes
		/// the message box using the Close button on the title bar.
		/// </returns>
		public static MessageBoxResult Show(Window owner, string message, MessageBoxButton messageBoxButton, bool allowClose = true)
		{
			return Show(owner, message, string.Empty, messageBoxButton, allowClose);
		}

		/// <summary>
		/// Displays a message box that has a message, title bar caption, button, and icon, and that
		/// is accepted by a specified owner window.
		/// </summary>
		/// <param name="owner">
		/// A window that owns the message box.
		/// Being a owned window, the message box will be displayed in the top-left
		/// corner of the owner window.
		/// </param>
		/// <param name="message">A string that specifies the text to display.</param>
		/// <param name="title">A string that specifies the title bar caption to display.</param>
		/// <param name="messageBoxButton">
		/// A <see cref="MessageBoxButton"/> that specifies which button or buttons to display.
		/// </param>
		/// <param name="buttonOKText">
		/// A <see cref="string"/> that specifies the text in the OK button
		/// </param>
		/// <param name="buttonCancelText">
		/// A <see cref="string"/> that specifies the text in the Cancel button
		/// </param>
		/// <param name="allowClose">Whether the system buttons allow closing the MessageBox</param>
		/// <returns>
		/// One of the <see cref="MessageBoxResult"/> values that specifies which message box
		/// button is clicked by the user. <see cref="MessageBoxResult.OK"/> is returned if
		/// the user clicks OK, <see cref="MessageBoxResult.Cancel"/> is returned if the user closes
		/// the message box using the Close button on the title bar.
		/// </returns>
		public static MessageBoxResult Show(
			Window owner,
			string message,
			string title,
			MessageBoxButton messageBoxButton,
			string buttonOKText,
			string buttonCancelText = null,
			bool allowClose = true)
		{
			// A null cancel text falls back to the localized Cancel string; an empty string is
			// kept as given.
			if (buttonCancelText == null)
			{
				buttonCancelText = Strings.Cancel;
			}

			// The list starts empty and is filled in display order, so the first button added
			// appears leftmost in the stack panel.
			List<Button> buttons = new List<Button>();
			CreateButtonList(messageBoxButton, buttons, buttonOKText, buttonCancelText);

			return GenerateMessageBox(owner, message, title, buttons, messageBoxButton, null, allowClose);
		}

		/// <summary>
		/// Displays a message box with the information provided in the notification object.
		/// </summary>
		/// <param name="owner">
		/// A window that owns the message box.
		/// Being a owned window, the message box will be displayed in the top-left
		/// corner of the owner window.
		/// </param>
		/// <param name="notification">The notification object to be represented in the MessageBox</param>
		/// <param name="closedAction"><see cref="Action"/> to from when the MessageBox is closed</param>
		public static void Show(Window owner, INotification notification, Action closedAction)
		{
			var buttons = new List<Button>();
			var buttonsAdded = 0;

			// Each notification action becomes one button whose Tag holds the action to invoke,
			// and actions keep their given order.
			foreach (var notificationAction in notification.Actions)
			{
				var isFirstButton = buttonsAdded == 0;
				// With a single action, that button is both first and last, so it is default and
				// cancel at once.
				var isLastButton = buttonsAdded == notification.Actions.Count - 1;

				// The last button never closes the dialog itself, even if its action asks to
				// dismiss; it is the cancel button, and WPF closes a dialog when a cancel button
				// is clicked.
				RoutedEventHandler eventHandler =
					!isLastButton && notificationAction.DismissModalDialog ?
					NotificationButtonClickAndDismissHandler :
					NotificationButtonClickHandler;

			    buttons.Add(CreateButton(notificationAction.Description, notificationAction.Action, eventHandler,
			        isFirstButton, isLastButton));
				++buttonsAdded;
			}

			// OKCancel only chooses the initial Cancel tag and keeps the close button; the buttons
			// themselves come from the notification actions.
			if (notification.AllowClose)
			{
				GenerateMessageBox(owner, notification.Description, notification.Title, buttons,
					MessageBoxButton.OKCancel, closedAction);
			}
			else
			{
				GenerateMessageBox(owner, notification.Description, notification.Title, buttons,
					MessageBoxButton.OK, closedAction, false);
			}
		}

		/// <summary>
		/// Creates the buttons in the <paramref name="buttons"/> list
		/// based on the <paramref name="messageBoxButton"/>
		/// </summary>
		/// <param name="messageBoxButton">What kind of <see cref="MessageBoxResult"/>s to return</param>
		/// <param name="buttons">An empty list of <see cref="Button"/>s to be filled</param>
		/// <param name="buttonOKText"> A <see cref="string"/> that specifies the text in the OK button </param>
		/// <param name="buttonCancelText">A <see cref="string"/> that specifies the text in the Cancel button</param>
		private static void CreateButtonList(
			MessageBoxButton messageBoxButton,
			List<Button> buttons,
			string buttonOKText,
			string buttonCancelText)
		{
			// A MessageBoxButton value not matched below leaves the list empty, so the box shows
			// no buttons.
			if (messageBoxButton == MessageBoxButton.OK)
			{
				buttons.Add(CreateButton(buttonOKText, MessageBoxResult.OK,
					StandardMessageBoxClickAndDismissHandler, true, false));
			}
			else if (messageBoxButton == MessageBoxButton.OKCancel)
			{
				buttons.Add(CreateButton(buttonOKText,
					MessageBoxResult.OK, StandardMessageBoxClickAndDismissHandler, true, false));
				// The cancel button only tags the result; WPF closes the dialog because IsCancel
				// is set on it.
				buttons.Add(CreateButton(buttonCancelText,
					MessageBoxResult.Cancel, StandardMessageBoxClickHandler, false, true));
			}
			else if (messageBoxButton == MessageBoxButton.YesNo)
			{
				buttons.Add(CreateButton(Strings.Yes,
					MessageBoxResult.Yes, StandardMessageBoxClickAndDismissHandler, true, false));
				buttons.Add(CreateButton(Strings.No,
					MessageBoxResult.No, StandardMessageBoxClickHandler, false, true));
			}
			else if (messageBoxButton == MessageBoxButton.YesNoCancel)
			{
				buttons.Add(CreateButton(Strings.Yes,
					MessageBoxResult.Yes, StandardMessageBoxClickAndDismissHandler, true, false));
				// No is neither the default nor the cancel button here, so it must dismiss the
				// window itself.
				buttons.Add(CreateButton(Strings.No,
					MessageBoxResult.No, StandardMessageBoxClickAndDismissHandler, false, false));
				buttons.Add(CreateButton(buttonCancelText,
					MessageBoxResult.Cancel, StandardMessageBoxClickHandler, false, true));
			}
		}

		/// <summary>
		/// Creates a <see cref="Button"/> with the <paramref name="content"/>, <paramref name="tag"/>
		/// associated with the button, and the event <paramref name="handler"/> as the event handler
		/// for the button
		/// </summary>
		/// <param name="content">The content of the <see cref="Button"/> to be created</param>
		/// <param name="tag">The object to be stored in the <see cref="FrameworkElement.Tag"/> object</param>
		/// <param name="handler">The <see cref="RoutedEventHandler"/> associated with this button</param>
		/// <param name="defaultButton">Whether this is the default button</param>
		/// <param name="cancelButton">Whether this is the default cancel button</param>
		/// <returns>The created <see cref="Button"/></returns>
		private static Button CreateButton(
			string content,
			object tag,
			RoutedEventHandler handler,
			bool defaultButton = false,
			bool cancelButton = false)
		{
			// The left margin spaces each button from the one before it in the horizontal stack.
			Button ret = new Button
			{
				Content = content,
				Tag = tag,
				IsDefault = defaultButton,
				IsCancel = cancelButton,
				Margin = new Thickness(10, 0, 0, 0),
				MinWidth = 37
			};

			ret.Click += handler;

			return ret;
		}

		/// <summary>
		/// Handler all standard messagebox buttons when the button has been clicked.
		/// Tags the messagebox window with the button's tag object
		/// </summary>
		/// <param name="sender">The button that was clicked</param>
		/// <param name="e">The event data</param>
		private static void StandardMessageBoxClickHandler(object sender, RoutedEventArgs e)
		{
			var senderAsFrameworkElement = sender as FrameworkElement;
			// This relies on the button already sitting inside the message box window; a button
			// without a parent window would fail here.
			var senderWindow = senderAsFrameworkElement.GetParentWindow();
			senderWindow.Tag = senderAsFrameworkElement.Tag;
		}

		/// <summary>
		/// Handler all standard messagebox buttons when the button has been clicked.
		/// Tags the messagebox window with the button's tag object and close the message window.
		/// </summary>
		/// <param name="sender">The button that was clicked</param>
		/// <param name="e">The event data</param>
		private static void StandardMessageBoxClickAndDismissHandler(object sender, RoutedEventArgs e)
		{
			var senderAsFrameworkElement = sender as FrameworkElement;
			var senderWindow = senderAsFrameworkElement.GetParentWindow();
			senderWindow.Tag = senderAsFrameworkElement.Tag;
			// Setting DialogResult closes the modal window and lets ShowDialog return.
			senderWindow.DialogResult = true;
		}

		/// <summary>
		/// Handler for Notification messagebox buttons when the button has been clicked.
		/// Invokes the action stored in the Tag object.
		/// </summary>
		/// <param name="sender">The button that was clicked</param>
		/// <param name="routedEventArgs">The event data</param>
		private static void NotificationButtonClickHandler(object sender, RoutedEventArgs routedEventArgs)
		{
			var senderAsFrameworkElement = sender as FrameworkElement;
			// A Tag that is not an Action is ignored, so the button does nothing.
			var action = senderAsFrameworkElement.Tag as Action;

			if (action != null)
			{
				action.Invoke();
			}
		}

		/// <summary>
		/// Handler for Notification messagebox buttons when the button has been clicked
		/// and the modal dialog should be dismissed afterwards.
		/// Invokes the action stored in the Tag object.
		/// </summary>
		/// <param name="sender">The button that was clicked</param>
		/// <param name="routedEventArgs">The event data</param>
		private static void NotificationButtonClickAndDismissHandler(object sender, RoutedEventArgs routedEventArgs)
		{
			var senderAsFrameworkElement = sender as FrameworkElement;
			var action = senderAsFrameworkElement.Tag as Action;

			if (action != null)
			{
				action.Invoke();
			}

			// The action runs before the window is closed, so it still executes while the dialog
			// is modal.
			var senderWindow = senderAsFrameworkElement.GetParentWindow();
			senderWindow.DialogResult = true;
		}

		/// <summary>
		/// Builds and shows the modal window and blocks until it closes; the result is whatever the
		/// clicked button last wrote into the window's Tag.
		/// </summary>
		private static MessageBoxResult GenerateMessageBox(
			Window owner,
			string message,
			string title,
			List<Button> buttons,
			MessageBoxButton messageBoxButton,
			Action closedAction = null,
			bool allowClose = true)
		{
			// Without an owner the box is centred on the screen rather than over a window.
			var settingsWindow = new SettingsWindow(null)
			{
				CloseButtonVisibility = allowClose ? Visibility.Visible : Visibility.Collapsed,
				Owner = owner,
				Title = title,
				Style = Application.Current.Resources["SkinnedMessageBoxStyle"] as Style,
				WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
			};

			var messageBoxContent = new MessageBoxContent();
			messageBoxContent.MessageText.Text = message;
			foreach (var button in buttons)
			{
				messageBoxContent.ButtonsStackPanel.Children.Add(button);
			}

			settingsWindow.Content = messageBoxContent;

			// This sets the result used when the window is closed without a tagging button, such
			// as by the title-bar close button: OK for OK, No for YesNo, otherwise Cancel.
			TagSettingsWindowWithResult(messageBoxButton, settingsWindow);

			// The closed action runs on every way of closing, before ShowDialog returns.
			settingsWindow.Closed += (sender, args) => closedAction.InvokeIfNotNull();

			settingsWindow.ShowDialog();
			// The Tag must still hold a MessageBoxResult here; the notification overload ignores
			// the return value.
			return (MessageBoxResult)settingsWindow.Tag;
		}

		private static void TagSettingsWindowWithResult(MessageBoxButton messageBoxButton, SettingsWindow settingsWindow)
		{
			if (messageBoxButton == MessageBoxButton.OK)
			{
				settingsWindow.Tag = MessageBoxResult.OK;
			}
			else if (messageBoxButton == MessageBoxButton.OKCancel)
			{
				settingsWindow.Tag = MessageBoxResult.Cancel;
			}
			else if (messageBoxButton == MessageBoxButton.YesNo)
			{
				settingsWindow.Tag = MessageBoxResult.No;
			}
			else if (messageBoxButton == MessageBoxButton.YesNoCancel)
			{
				settingsWindow.Tag = MessageBoxResult.Cancel;
			}
		}
	}
}
