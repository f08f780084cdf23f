using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    [TemplatePart(Name = closeButtonTemplatePartName, Type = typeof(ButtonBase))]
    public class SettingsWindow : Window
    {
        /// <summary>
        /// Identifies the <see cref="CloseButtonVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisibilityProperty =
            DependencyProperty.Register(nameof(CloseButtonVisibility), typeof(Visibility),
                typeof(SettingsWindow), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// A null UIElement constant, for passing to the constructor so no monitor mode binding is
        /// made.
        /// </summary>
        protected const UIElement IgnorePropertyValueInheritance = null;

        private const string closeButtonTemplatePartName = "PART_CloseButton";

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsWindow"/> class.
        /// </summary>
        /// <param name="propertyValueParent">The property value parent.</param>
        public SettingsWindow(UIElement propertyValueParent)
        {
            // Every window registered here is unregistered in OnCloseButtonClick or, when it is
            // closed some other way, in OnClosed.
            GrayspaceHelper.Instance.RegisterGrayspace(this);
            if (propertyValueParent != null)
            {
                // Monitor mode is bound from the owning element so the window follows mode changes
                // and its listeners fire like the popup's.
                var monitorModePropertyPath = new PropertyPath(InstrumentModeBehavior.MonitorModeProperty);
                var monitorModePropertyBinding = new Binding()
                {
                    Source = propertyValueParent,
                    Path = monitorModePropertyPath,
                };

                BindingOperations.SetBinding(this, InstrumentModeBehavior.MonitorModeProperty, monitorModePropertyBinding);
            }
        }

        public event EventHandler OnCloseOverride;

        /// <summary>
        /// Gets or sets the visibility of the close button.
        /// </summary>
        public Visibility CloseButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(CloseButtonVisibilityProperty);
            }

            set
            {
                SetValue(CloseButtonVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call 
        /// System.Windows.Controls.Control.ApplyTemplate(). In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            var inDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
            if (inDesignMode)
            {
                return;
            }

            var closeButton = GetTemplateChild(closeButtonTemplatePartName) as ButtonBase;
            if (closeButton != null)
            {
                closeButton.Click += OnCloseButtonClick;
            }
        }

        /// <summary>
        /// Called when [close button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public void OnCloseButtonClick(object sender, EventArgs e)
        {
            // When an override handler is set the window is not closed here; the handler decides,
            // yet the window is still unregistered.
            if (OnCloseOverride == null)
            {
                Close();
            }
            else
            {
                OnCloseOverride(sender, e);
            }

            GrayspaceHelper.Instance.UnregisterGrayspace(this);
        }

        /// <inheritdoc />
        protected override void OnClosed(EventArgs e)
        {
            GrayspaceHelper.Instance.UnregisterGrayspace(this);
            base.OnClosed(e);
        }
    }
}
