/*
 * Wraps each event subscription as a pair of subscribe and unsubscribe actions, so callers can
 * attach and detach handlers on demand, often in groups. Static factories build one command per
 * event by capturing the target and handler in two lambdas that add and remove the same delegate.
 * RegisterEvent and UnregisterEvent track state in a flag, so repeated calls do nothing. The
 * resize factory works differently: it subscribes at creation and replays the latest deferred
 * SizeChanged when registered. A nested registrar applies register or unregister to a whole
 * sequence of commands, and the finalizer unregisters any command still registered.
 */
using NationalInstruments.Controls;
using NationalInstruments.Controls.Booleans;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    public sealed class RegisterEventCommand : IRegisterEventCommand
    {
        /// <summary>
        /// False after construction, so no factory except the resize one subscribes anything until
        /// RegisterEvent is called.
        /// </summary>
        private bool currentlyRegistered;
        /// <summary>
        /// Not readonly because the resize factory replaces it at runtime with a replay of a
        /// deferred event.
        /// </summary>
        private Action registerEventAction;
        private Action unregisterEventAction;
        /// <summary>
        /// Only CreateResizeEventCommand assigns this; every other command leaves it null, and it
        /// runs only from the finalizer.
        /// </summary>
        private Action finalizeEventAction;

        /// <summary>
        /// Both lambdas use the same handler delegate, so the -= in the unsubscribe action removes
        /// exactly what the += added; the other two-action factories below follow this pattern for
        /// their own event.
        /// </summary>
        public static IRegisterEventCommand CreateClickEventCommand(ButtonBase control, RoutedEventHandler handler)
        {
            return new RegisterEventCommand(() => control.Click += handler, () => control.Click -= handler);
        }

        public static IRegisterEventCommand CreateClickEventCommand(MenuItem menuItem, RoutedEventHandler handler)
        {
            return new RegisterEventCommand(() => menuItem.Click += handler, () => menuItem.Click -= handler);
        }

        public static IRegisterEventCommand CreateClickEventCommand(Hyperlink link, RoutedEventHandler handler)
        {
            return new RegisterEventCommand(() => link.Click += handler, () => link.Click -= handler);
        }

        public static IRegisterEventCommand CreateCheckedEventCommand(ToggleButton control, RoutedEventHandler handler)
        {
            return new RegisterEventCommand(() => control.Checked += handler, () => control.Checked -= handler);
        }

        public static IRegisterEventCommand CreateUncheckedEventCommand(ToggleButton control, RoutedEventHandler handler)
        {
            return new RegisterEventCommand(() => control.Unchecked += handler, () => control.Unchecked -= handler);
        }

        public static IRegisterEventCommand CreateOnCloseOverrideCommand(SettingsWindow settingsWindow, EventHandler handler)
        {
            return new RegisterEventCommand(() => settingsWindow.OnCloseOverride += handler, () => settingsWindow.OnCloseOverride -= handler);
        }

        public static IRegisterEventCommand CreateSelectionChangedEventCommand(Selector control, SelectionChangedEventHandler handler)
        {
            return new RegisterEventCommand(() => control.SelectionChanged += handler, () => control.SelectionChanged -= handler);
        }

        public static IRegisterEventCommand CreateOffScreenChangedEventCommand(Handle handle, EventHandler handler)
        {
            return new RegisterEventCommand(() => handle.OffScreenChanged += handler, () => handle.OffScreenChanged -= handler);
        }

        public static IRegisterEventCommand CreateChangeStartedEventCommand(Handle handle, EventHandler handler)
        {
            return new RegisterEventCommand(() => handle.PositionChangeStarted += handler, () => handle.PositionChangeStarted -= handler);
        }

        public static IRegisterEventCommand CreateChangeCompletedEventCommand(Handle handle, EventHandler handler)
        {
            return new RegisterEventCommand(() => handle.PositionChangeCompleted += handler, () => handle.PositionChangeCompleted -= handler);
        }

        public static IRegisterEventCommand CreateLayoutUpdatedEventCommand(UIElement element, EventHandler handler)
        {
            return new RegisterEventCommand(() => element.LayoutUpdated += handler, () => element.LayoutUpdated -= handler);
        }

        public static IRegisterEventCommand CreateAdvancedSettingsOpenedCommand(SettingsAreaControl control, EventHandler handler)
        {
            return new RegisterEventCommand(() => control.SettingsOpened += handler, () => control.SettingsOpened -= handler);
        }

        public static IRegisterEventCommand CreateAdvancedSettingsClosedCommand(SettingsAreaControl control, EventHandler handler)
        {
            return new RegisterEventCommand(() => control.SettingsClosed += handler, () => control.SettingsClosed -= handler);
        }

        public static IRegisterEventCommand CreateKeyDownEventCommand(UIElement control, KeyEventHandler handler)
        {
            return new RegisterEventCommand(() => control.KeyDown += handler, () => control.KeyDown -= handler);
        }

        public static IRegisterEventCommand CreateKeyUpEventCommand(UIElement control, KeyEventHandler handler)
        {
            return new RegisterEventCommand(() => control.KeyUp += handler, () => control.KeyUp -= handler);
        }

        /// <summary>
        /// Overloads differ by control type, and the handler's argument type follows the control:
        /// double here and for DigitControl, long for NumericTextBoxInt64.
        /// </summary>
        public static IRegisterEventCommand CreateValueChangedEventCommand(NumericControl<double, double> control, EventHandler<ValueChangedEventArgs<double>> handler)
        {
            return new RegisterEventCommand(() => control.ValueChanged += handler, () => control.ValueChanged -= handler);
        }

        public static IRegisterEventCommand CreateValueChangedEventCommand(NumericTextBoxInt64 control, EventHandler<ValueChangedEventArgs<long>> handler)
        {
            return new RegisterEventCommand(() => control.ValueChanged += handler, () => control.ValueChanged -= handler);
        }

        public static IRegisterEventCommand CreateValueChangedEventCommand(DigitControl control, EventHandler<ValueChangedEventArgs<double>> handler)
        {
            return new RegisterEventCommand(() => control.ValueChanged += handler, () => control.ValueChanged -= handler);
        }

        public static IRegisterEventCommand CreateSwitchValueChangeEventCommand(Switch control, RoutedPropertyChangedEventHandler<bool> handler)
        {
            return new RegisterEventCommand(() => control.ValueChanged += handler, () => control.ValueChanged -= handler);
        }

        public static IRegisterEventCommand CreateAmplitudeChangedEventCommand(AmplitudeOffsetControl control, EventHandler<ValueChangedEventArgs<double>> handler)
        {
            return new RegisterEventCommand(() => control.AmplitudeChanged += handler, () => control.AmplitudeChanged -= handler);
        }

        public static IRegisterEventCommand CreateLinkedChangedEventCommand(AmplitudeOffsetControl control, EventHandler handler)
        {
            return new RegisterEventCommand(() => control.LinkedChanged += handler, () => control.LinkedChanged -= handler);
        }

        public static IRegisterEventCommand CreateOffsetChangedEventCommand(AmplitudeOffsetControl control, EventHandler<ValueChangedEventArgs<double>> handler)
        {
            return new RegisterEventCommand(() => control.OffsetChanged += handler, () => control.OffsetChanged -= handler);
        }

        public static IRegisterEventCommand CreateSelectionChangedEventCommand(ItemPicker control, SelectionChangedEventHandler handler)
        {
            return new RegisterEventCommand(() => control.SelectionChanged += handler, () => control.SelectionChanged -= handler);
        }

        /// <summary>
        /// TabControl is a Selector in WPF, so this overload subscribes the same way as the
        /// Selector one; the compiler picks this more specific overload for a TabControl argument.
        /// </summary>
        public static IRegisterEventCommand CreateSelectionChangedEventCommand(TabControl control, SelectionChangedEventHandler handler)
        {
            return new RegisterEventCommand(() => control.SelectionChanged += handler, () => control.SelectionChanged -= handler);
        }

        public static IRegisterEventCommand CreateStateChangedEventCommand(GpioLineControl control, EventHandler<ValueChangedEventArgs<GpioLineState>> handler)
        {
            return new RegisterEventCommand(() => control.StateChanged += handler, () => control.StateChanged -= handler);
        }

        public static IRegisterEventCommand CreateTextChangedEventCommand(TextBoxBase control, TextChangedEventHandler handler)
        {
            return new RegisterEventCommand(() => control.TextChanged += handler, () => control.TextChanged -= handler);
        }

        public static IRegisterEventCommand CreateAmperageValueChangedEventCommand(VpsChannelControl control, EventHandler<ValueChangedEventArgs<double>> handler)
        {
            return new RegisterEventCommand(() => control.AmperageValueChanged += handler, () => control.AmperageValueChanged -= handler);
        }

        public static IRegisterEventCommand CreateVoltageValueChangedEventCommand(VpsChannelControl control, EventHandler<ValueChangedEventArgs<double>> handler)
        {
            return new RegisterEventCommand(() => control.VoltageValueChanged += handler, () => control.VoltageValueChanged -= handler);
        }

        public static IRegisterEventCommand CreateClickCheckBoxEventCommand(CheckBox control, RoutedEventHandler handler)
        {
            return new RegisterEventCommand(() => control.Click += handler, () => control.Click -= handler);
        }

        /// <summary>
        /// The Window and Popup overloads of CreateClosedEventCommand are chosen by the argument's
        /// static type.
        /// </summary>
        public static IRegisterEventCommand CreateClosedEventCommand(Window window, EventHandler handler)
        {
            return new RegisterEventCommand(() => window.Closed += handler, () => window.Closed -= handler);
        }

        /// <summary>
        /// Unlike the other factories, this one subscribes to SizeChanged immediately and keeps
        /// that subscription for the command's whole lifetime. RegisterEvent and UnregisterEvent
        /// only decide whether the handler runs now or is deferred.
        /// </summary>
        public static IRegisterEventCommand CreateResizeEventCommand(FrameworkElement element, SizeChangedEventHandler handler)
        {
            // Create an empty command to give the event handler something to use before its assigned.
            RegisterEventCommand command = new RegisterEventCommand(() => { }, () => { });

            // Example: while unregistered, the element resizes to 100 wide and then 200 wide. Each
            // event overwrites registerEventAction, so only the 200 event survives, and
            // RegisterEvent later calls handler once with those arguments.
            SizeChangedEventHandler immediateOrDeferredEventHandler = (sender, e) =>
                {
                    // Reads the flag at event time, so the same subscription serves both states as
                    // the command is toggled.
                    if (command.currentlyRegistered)
                    {
                        // If the event is currently registered, invoke it immediately.
                        handler(sender, e);
                    }
                    else
                    {
                        // Otherwise wait until we register the event to invoke it.  This ensures
                        // that one and only one event will fire when registering events.
                        command.registerEventAction = () =>
                            {
                                handler(sender, e);
                                // Resetting to a no-op makes the replay one-shot: after an
                                // Unregister/Register cycle with no new size change, the handler
                                // is not called again with stale arguments.
                                command.registerEventAction = () => { };
                            };
                    }
                };

            // The command's own unregister action is a no-op, so this subscription survives
            // UnregisterEvent; events arriving while unregistered are deferred again rather than
            // dropped.
            element.SizeChanged += immediateOrDeferredEventHandler;

            // Removing the wrapper is left to the finalizer, which is the only place that invokes
            // finalizeEventAction.
            command.finalizeEventAction = () => element.SizeChanged -= immediateOrDeferredEventHandler;

            return command;
        }

        public static IRegisterEventCommand CreateDoubleClickEventCommand(Handle control, EventHandler<MouseButtonEventArgs> handler)
        {
            return new RegisterEventCommand(() => control.DoubleClick += handler, () => control.DoubleClick -= handler);
        }

        public static IRegisterEventCommand CreatePositionChangedEventCommand(Handle handle, EventHandler<ValueChangedEventArgs<double>> handler)
        {
            return new RegisterEventCommand(() => handle.PositionChanged += handler, () => handle.PositionChanged -= handler);
        }

        public static IRegisterEventCommand CreateLeftMouseDownEventCommand(FrameworkElement element, MouseButtonEventHandler mouseDown)
        {
            return new RegisterEventCommand(() => element.MouseLeftButtonDown += mouseDown, () => element.MouseLeftButtonDown -= mouseDown);
        }

        public static IRegisterEventCommand CreateRightMouseDownEventCommand(FrameworkElement element, MouseButtonEventHandler mouseDown)
        {
            return new RegisterEventCommand(() => element.MouseRightButtonDown += mouseDown, () => element.MouseRightButtonDown -= mouseDown);
        }

        public static IRegisterEventCommand CreateMouseMoveEventCommand(FrameworkElement element, MouseEventHandler mouseMove)
        {
            return new RegisterEventCommand(() => element.MouseMove += mouseMove, () => element.MouseMove -= mouseMove);
        }

        public static IRegisterEventCommand CreateMouseUpEventCommand(FrameworkElement element, MouseButtonEventHandler mouseUp)
        {
            return new RegisterEventCommand(() => element.MouseUp += mouseUp, () => element.MouseUp -= mouseUp);
        }

        public static IRegisterEventCommand CreateMouseLeaveEventCommand(FrameworkElement element, MouseEventHandler mouseLeave)
        {
            return new RegisterEventCommand(() => element.MouseLeave += mouseLeave, () => element.MouseLeave -= mouseLeave);
        }

        public static IRegisterEventCommand CreateScrollWheelEventCommand(FrameworkElement element, MouseWheelEventHandler mouseWheel)
        {
            return new RegisterEventCommand(() => element.MouseWheel += mouseWheel, () => element.MouseWheel -= mouseWheel);
        }

        public static IRegisterEventCommand CreateLostFocusEventCommand(UIElement element, RoutedEventHandler handler)
        {
            return new RegisterEventCommand(() => element.LostFocus += handler, () => element.LostFocus -= handler);
        }

        public static IRegisterEventCommand CreateOpenedEventCommand(Popup popup, EventHandler handler)
        {
            return new RegisterEventCommand(() => popup.Opened += handler, () => popup.Opened -= handler);
        }

        public static IRegisterEventCommand CreateClosedEventCommand(Popup popup, EventHandler handler)
        {
            return new RegisterEventCommand(() => popup.Closed += handler, () => popup.Closed -= handler);
        }

        public static IRegisterEventCommand CreateIsVisibleChangedEventCommand(FrameworkElement element, DependencyPropertyChangedEventHandler handler)
        {
            return new RegisterEventCommand(() => element.IsVisibleChanged += handler, () => element.IsVisibleChanged -= handler);
        }

        public static IRegisterEventCommand CreateEnterKeyUpEventCommand(TextBox textBox, EventHandler handler)
        {
            return CreateSpecificKeyUpEventCommand(textBox, handler, Key.Enter);
        }

        /// <summary>
        /// Wraps handler in a KeyUp filter: with key set to Enter, releasing Enter calls handler,
        /// while releasing any other key does nothing.
        /// </summary>
        public static IRegisterEventCommand CreateSpecificKeyUpEventCommand(TextBox textBox, EventHandler handler, Key key)
        {
            KeyEventHandler keyUpHandler = (sender, e) =>
            {
                if (e.Key == key)
                {
                    // The handler gets the original sender but EventArgs.Empty, so it cannot see
                    // the key arguments or mark the event handled.
                    handler.Invoke(sender, EventArgs.Empty);
                }
            };

            return CreateKeyUpEventCommand(textBox, keyUpHandler);
        }

        /// <summary>
        /// Stores the actions without running either one; the event stays unsubscribed until
        /// RegisterEvent is called.
        /// </summary>
        public RegisterEventCommand(Action registerEventAction, Action unregisterEventAction)
        {
            this.registerEventAction = registerEventAction;
            this.unregisterEventAction = unregisterEventAction;
        }

        /// <summary>
        /// Runs on the finalizer thread once the command is unreachable. A still-registered command
        /// unsubscribes first, and then the resize wrapper, if any, is removed from SizeChanged.
        /// </summary>
        ~RegisterEventCommand()
        {
            // Finalize should first attempt to unregister the event and
            // then release event specific resources.
            UnregisterEvent();
            DelegateHelpers.InvokeIfNotNull(finalizeEventAction);
        }

        /// <summary>
        /// This generic overload is preferred for ObservableCollection arguments and subscribes the
        /// same way as the INotifyCollectionChanged overload below.
        /// </summary>
        public static IRegisterEventCommand CreateCollectionChangedEventCommand<T>(ObservableCollection<T> collection, NotifyCollectionChangedEventHandler handler)
        {
            return new RegisterEventCommand(() => collection.CollectionChanged += handler, () => collection.CollectionChanged -= handler);
        }

        public static IRegisterEventCommand CreateCollectionChangedEventCommand(INotifyCollectionChanged collection, NotifyCollectionChangedEventHandler handler)
        {
            return new RegisterEventCommand(() => collection.CollectionChanged += handler, () => collection.CollectionChanged -= handler);
        }

        /// <summary>
        /// Bundles commands so a caller can register or unregister all of them with one call.
        /// </summary>
        public static IEventRegistrar CreateEventRegistrar(IEnumerable<IRegisterEventCommand> commands)
        {
            return new EventCommandGroupRegistrar(commands);
        }

        public void RegisterEvent()
        {
            if (!currentlyRegistered)
            {
                // The flag is set only after the action returns, so if subscribing throws, the
                // command stays unregistered and a later call tries again. A second call while
                // registered does nothing, so the handler is never added twice.
                registerEventAction();
                currentlyRegistered = true;
            }
        }

        public void UnregisterEvent()
        {
            if (currentlyRegistered)
            {
                // Calling this on a command that was never registered, or calling it twice, is a
                // no-op. For the resize command the action is empty, so only the flag changes, and
                // events are deferred from then on.
                unregisterEventAction();
                currentlyRegistered = false;
            }
        }

        /// <summary>
        /// Holds no state of its own; whether repeated calls subscribe twice depends on each
        /// command's own guard, which RegisterEventCommand provides.
        /// </summary>
        private sealed class EventCommandGroupRegistrar : IEventRegistrar
        {
            /// <summary>
            /// Kept as the sequence passed in, so each RegisterEvents or UnregisterEvents call
            /// enumerates it afresh, and a lazily built sequence is evaluated each time.
            /// </summary>
            private readonly IEnumerable<IRegisterEventCommand> commands;

            public EventCommandGroupRegistrar(IEnumerable<IRegisterEventCommand> commandGroup)
            {
                commands = commandGroup;
            }

            public void RegisterEvents()
            {
                // Commands are registered in enumeration order; if one throws, the ones after it
                // are left untouched.
                foreach (IRegisterEventCommand command in commands)
                {
                    command.RegisterEvent();
                }
            }

            public void UnregisterEvents()
            {
                // Unregisters in the same order as registration, not in reverse.
                foreach (IRegisterEventCommand command in commands)
                {
                    command.UnregisterEvent();
                }
            }
        }
    }
}
