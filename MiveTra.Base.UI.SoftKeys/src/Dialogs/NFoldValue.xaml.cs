namespace MiveTra.Base.UI.SoftKeys.Dialogs {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// A Control that allows the user to enter a NFold operation.
	/// </summary>
	[TemplatePart(Name = "PART_Scale1", Type = typeof(Controls.TransformLine))]
	[TemplatePart(Name = "PART_Scale5", Type = typeof(Controls.TransformLine))]
	[TemplatePart(Name = "PART_Scale6", Type = typeof(Controls.TransformLine))]
    [TemplatePart(Name = "PART_InnerArrow", Type = typeof(System.Windows.Shapes.Path))]
	[TemplatePart(Name = "PART_Scale3", Type = typeof(Controls.TransformLine))]
	[TemplatePart(Name = "PART_Button0", Type = typeof(Button))]
	[TemplatePart(Name = "PART_Button1", Type = typeof(Button))]
	[TemplatePart(Name = "PART_Button2", Type = typeof(Button))]
	[TemplatePart(Name = "PART_Button3", Type = typeof(Button))]
	[TemplatePart(Name = "PART_Button4", Type = typeof(Button))]
	[TemplatePart(Name = "PART_Button5", Type = typeof(Button))]
	[TemplatePart(Name = "PART_Scale2", Type = typeof(Controls.TransformLine))]
	[TemplatePart(Name = "PART_Button7", Type = typeof(Button))]
	[TemplatePart(Name = "PART_Scale0", Type = typeof(Controls.TransformLine))]
	[TemplatePart(Name = "PART_Scale7", Type = typeof(Controls.TransformLine))]
	[TemplatePart(Name = "PART_Button6", Type = typeof(Button))]
	[TemplatePart(Name = "PART_Scale4", Type = typeof(Controls.TransformLine))]
	internal partial class NFoldValue {
		#region event definition

		/// <summary>
		/// Identifies the <see cref="CancelButtonClick"/> routed event.
		/// </summary>
		/// <remarks>
		/// To add a handler for this attached event, call
		/// <see cref="UIElement.AddHandler(RoutedEvent, Delegate)"/> on the UI element
		/// that listens for the routed event.
		/// </remarks>
		public static readonly RoutedEvent CancelButtonClickEvent = EventManager.RegisterRoutedEvent("CancelButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NFoldValue));

		/// <summary>
		/// Raised when the user has pressed the Cancel Button.
		/// </summary>
		public event RoutedEventHandler CancelButtonClick {
			add { this.AddHandler(CancelButtonClickEvent, value);
				}
			remove { this.RemoveHandler(CancelButtonClickEvent, value);
				}
		}

		/// <summary>
		/// Identifies the <see cref="EnterButtonClick"/> routed event.
		/// </summary>
		/// <remarks>
		/// To add a handler for this attached event, call
		/// <see cref="UIElement.AddHandler(RoutedEvent, Delegate)"/> on the UI element
		/// that listens for the routed event.
		/// </remarks>
		public static readonly RoutedEvent EnterButtonClickEvent = EventManager.RegisterRoutedEvent("EnterButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NFoldValue));

		/// <summary>
		/// Raised when the user has pressed the Enter Button.
		/// </summary>
		public event RoutedEventHandler EnterButtonClick {
			add { this.AddHandler(EnterButtonClickEvent, value);
			}
			remove { this.RemoveHandler(EnterButtonClickEvent, value);
			}
		}

		#endregion event definition

		#region Private attributes

		private bool _PopupIsInitialized;
		private readonly UIElement _BaseControl;
		private List<int> _ButtonList;
		private bool _KeyDown;
		private ObservableCollection<NFoldItem> _ValueDefinition;

		#endregion // Private attributes

		#region Public constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="NFoldValue"/> class.
		/// Standard constructor for a new instance of this class.
		/// </summary>
		/// <param name="baseControl">The base control.</param>
		public NFoldValue(UIElement baseControl) {
			SelectedIndex = 0;
			// The command is created before InitializeComponent so the XAML bindings to
			// NFoldCommand find it on first evaluation.
			if (NFoldCommand == null) {
				NFoldCommand = new RelayCommand(NFoldButtonPressedEvent);
			}
			this.InitializeComponent();
			// Scaling is centred on the middle of the 280 by 280 control.
			theTransform.CenterX = 140D;
			theTransform.CenterY = 140D;
			_BaseControl = baseControl;
		}

		protected void SetButtonContext(int index, int pos) {
			// Before the template is applied the named parts cannot be looked up, so nothing is
			// drawn; OnApplyTemplate calls UpdateControl again.
			if (this.Template == null) {
				return;
			}

			// The index is a screen position in the 3x3 grid, not the value index; the XAML places
			// PART_Button0 top centre and counts clockwise, so position 0 is 0 degrees and each
			// step adds 45.
			var theButton = this.FindName("PART_Button" + pos) as Button;
			Controls.TransformLine theScale = this.FindName("PART_Scale" + pos) as Controls.TransformLine;

            if (theScale != null && theButton != null) {
				if (index < 0) {
					theScale.Visibility = System.Windows.Visibility.Hidden;
				}
				else {
					int num = 0;
					string text = "";
					// A value index beyond ValueDefinition still gets a visible button showing 0
					// with an empty tag.
					if ((ValueDefinition != null) && ValueDefinition.Count > index) {
						num = ValueDefinition[index].Value;
						text = ValueDefinition[index].Text;
					}
					theButton.Visibility = System.Windows.Visibility.Visible;
					theButton.Content = num.ToString(MiveTra.Base.UI.Properties.Resources.Culture);
					theButton.Tag = text;
					// The command parameter is the value index as text; NFoldButtonPressedEvent
					// parses it back into SelectedIndex.
					theButton.CommandParameter = index.ToString(MiveTra.Base.UI.Properties.Resources.Culture);
					theScale.Visibility = System.Windows.Visibility.Visible;
					if ((index == SelectedIndex) && (pos <= 8)) {
						// Arrow angle is 45 degrees per position, e.g. position 2 (right middle)
						// gives 90 and position 6 (left middle) gives 270; the centre 8.5,34 is
						// the base midpoint of the arrow path so it pivots at the dial centre.
						RotateTransform rt = new RotateTransform((45 * pos), 8.5D, 34);
                        System.Windows.Shapes.Path arrow = this.FindName("PART_InnerArrow") as System.Windows.Shapes.Path;
						if (arrow == null) {
							return;
						}
						arrow.RenderTransform = rt;
					}
				}
			}
		}

		#endregion // Public constructor

		#region Public properties

		/// <summary>
		/// Gets or sets the button list.
		/// </summary>
		/// <value>The button list.</value>
		public List<int> ButtonList {
			get {
				return _ButtonList;
			}
			set {
				_ButtonList = value;
			}
		}

        /// <summary>
		/// Gets or sets the NFold command.
		/// </summary>
		/// <value>The NFold command.</value>
		public RelayCommand NFoldCommand { get; set; }

		/// <summary>
		/// Gets or sets the current value.
		/// </summary>
		/// <value>The current value.</value>
		public int SelectedIndex { get; set; }

        /// <summary>
        /// Gets or sets the NFold Value definition.
        /// </summary>
        /// <value>The NFold Value definition.</value>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public ObservableCollection<NFoldItem> ValueDefinition {
			get {
				return _ValueDefinition;
			}
			set {
				_ValueDefinition = value;
				UpdateControl();
			}
		}

		#endregion // Public properties

		#region Public methods

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
		/// In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// Focus is requested here so arrow and digit keys work as soon as the dial appears.
			this.Focus();

			IsVisibleChanged += ForcePopupHasFocus;
			UpdateControl();

			// Both the owning control and this dial are registered as open soft-key controls.
			SoftKeyGlobal.SoftKeyCurrentControlsOpen.Add(_BaseControl);
			SoftKeyGlobal.SoftKeyCurrentControlsOpen.Add(this);
		}

		protected void UpdateControl() {
			int pos = 0;
			if (_ButtonList != null) {
				foreach (int index in _ButtonList) {
					// ButtonList maps value index to screen position: entry k is the position that
					// shows ValueDefinition[k]. Values past the list length get no button, and
					// positions not listed keep whatever the XAML gives them.
					SetButtonContext(pos++, index);
				}
			}
			this.UpdateLayout();
		}

		/// <summary>
		/// Handles the button Click event.
		/// </summary>
		/// <param name="parameter"></param>
		public void NFoldButtonPressedEvent(Object parameter) {
			String param = parameter as String;
			// A parameter of "Exit" or a non-string parameter keeps the current selection but
			// still raises EnterButtonClick.
			if ((param != null) && !param.Equals("Exit")) {
				SelectedIndex = Convert.ToInt32(parameter, Language.GetEquivalentCulture());
			}
			RaiseEvent(new RoutedEventArgs(EnterButtonClickEvent));
		}

		private void PopupClosed(object o, EventArgs e) {
			Popup theParent = o as Popup;
			if (theParent != null) {
				// The handler detaches itself so one popup close raises CancelButtonClick just
				// once.
				theParent.Closed -= PopupClosed;
			}
			// Closing the popup by any means counts as cancel, including after Enter has already
			// been raised.
			RaiseEvent(new RoutedEventArgs(CancelButtonClickEvent));
		}

		private void ForcePopupHasFocus(object sender, DependencyPropertyChangedEventArgs e) {
			// Focus is taken whenever the control becomes visible so key input reaches it without
			// a tap first.
			if ((bool)e.NewValue) {
				Focus();
			}

			// The Closed hook is attached only on the first visibility change, since the parent
			// popup is known only after the control is placed in it.
			if (_PopupIsInitialized) {
				return;
			}

			Popup theParent = this.Parent as Popup;
			if (theParent != null) {
				theParent.Closed += PopupClosed;
			}

			_PopupIsInitialized = true;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e) {
			if ((e != null) && (e.Key == Key.Return)) {
				e.Handled = true;
			}

			_KeyDown = true;

			base.OnPreviewKeyDown(e);
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected override void OnKeyUp(KeyEventArgs e) {
			// Only a key pressed while this control had focus is acted on at release; a key-up
			// whose press went elsewhere is ignored.
			if (!_KeyDown) {
				return;
			}
			_KeyDown = false;

			if (e == null) {
				return;
			}
			else {
				bool handled = false;
				// Without a ButtonList no digit matches, but Escape and Enter still work.
				foreach (int index in _ButtonList ?? new List<int>()) {
					string theId = "PART_Button" + index;
					var theButton = this.FindName(theId) as Button;

					// A button qualifies only when its visibility equals the control's own, so
					// hidden buttons cannot be chosen by typing while the control is shown.
					if (theButton != null && theButton.Visibility == this.Visibility) {
						if (e.Key == Key.D0 || e.Key == Key.NumPad0) {
							// Typing matches the button caption, which is the value formatted in
							// the resource culture, so only single-digit values can be chosen from
							// the keyboard.
							if ("0" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D1 || e.Key == Key.NumPad1) {
							if ("1" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D2 || e.Key == Key.NumPad2) {
							if ("2" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D3 || e.Key == Key.NumPad3) {
							if ("3" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D4 || e.Key == Key.NumPad4) {
							if ("4" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D5 || e.Key == Key.NumPad5) {
							if ("5" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D6 || e.Key == Key.NumPad6) {
							if ("6" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D7 || e.Key == Key.NumPad7) {
							if ("7" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D8 || e.Key == Key.NumPad8) {
							if ("8" == theButton.Content.ToString()) {
								handled = true;
							}
						}

						if (e.Key == Key.D9 || e.Key == Key.NumPad9) {
							if ("9" == theButton.Content.ToString()) {
								handled = true;
							}
						}
					}

					if (handled) {
						var theCurrentButton = this.FindName(theId) as Button;
						if (theCurrentButton != null)
						{
							// Selecting by digit confirms at once by raising EnterButtonClick; no
							// separate Enter is needed.
							NFoldButtonPressedEvent(theCurrentButton.CommandParameter);
						}
						break;
					}
				}

				if (e.Key == Key.Escape) {
					RaiseEvent(new RoutedEventArgs(CancelButtonClickEvent));
				}
			}

			e.Handled = true;

          // Enter raises EnterButtonClick on release; the press is marked handled in
          // OnPreviewKeyDown so it does not reach other handlers first.
          if ((e.Key == Key.Return) || (e.Key == Key.Return)) {
              e.Handled = true;
              RaiseEvent(new RoutedEventArgs(EnterButtonClickEvent));
          }

          base.OnKeyUp(e);
        }

		/// <summary>
		/// Invoked whenever a key is pressed and this <see cref="NFoldValue"/> has focus.
		/// </summary>
		/// <param name="e">The event arguments for the pressed key.</param>
		protected override void OnKeyDown(KeyEventArgs e) {
			if (e == null) {
				return;
			}
			_KeyDown = true;

			/* check if key is pressed that represents a value in number range */
			int num = GetNumFromKey(e);
			if (num > -1) {
				if (ValueDefinition != null) {
					for (int i = 0; i < ValueDefinition.Count; i++) {
						// No break, so if several entries share the typed value the last one wins.
						// A digit matching no value leaves the selection unchanged.
						if (ValueDefinition[i].Value == num) {
							SelectedIndex = i;
						}
					}
				}
			}
			else {
				switch (e.Key) {
					case Key.Left:
						SelectedIndex--;
						break;
					case Key.Right:
						SelectedIndex++;
						break;
					case Key.Down:
						SelectedIndex++;
						break;
					case Key.Up:
						SelectedIndex--;
						break;
					case Key.Return:
						e.Handled = true;
						break;
				}

				// Arrow keys wrap around: with four buttons, Right from index 3 goes to 0 and Left
				// from 0 goes to 3. This clamps against ButtonList, so it must not be null here.
				if (SelectedIndex > ButtonList.Count - 1) {
					SelectedIndex = 0;
				}

				if (SelectedIndex < 0) {
					SelectedIndex = ButtonList.Count - 1;
				}
			}

			UpdateControl();

			base.OnKeyDown(e);
		}

		private static int GetNumFromKey(KeyEventArgs e) {
			int number = -1;
			if (e.Key == Key.D0) {
				number = 0;
			}
			if (e.Key == Key.NumPad0) {
				number = 0;
			}
			if (e.Key == Key.D1) {
				number = 1;
			}
			if (e.Key == Key.NumPad1) {
				number = 1;
			}
			if (e.Key == Key.D2) {
				number = 2;
			}
			if (e.Key == Key.NumPad2) {
				number = 2;
			}
			if (e.Key == Key.D3) {
				number = 3;
			}
			if (e.Key == Key.NumPad3) {
				number = 3;
			}
			if (e.Key == Key.D4) {
				number = 4;
			}
			if (e.Key == Key.NumPad4) {
				number = 4;
			}
			if (e.Key == Key.D5) {
				number = 5;
			}
			if (e.Key == Key.NumPad5) {
				number = 5;
			}
			if (e.Key == Key.D6) {
				number = 6;
			}
			if (e.Key == Key.NumPad6) {
				number = 6;
			}
			if (e.Key == Key.D7) {
				number = 7;
			}
			if (e.Key == Key.NumPad7) {
				number = 7;
			}
			if (e.Key == Key.D8) {
				number = 8;
			}
			if (e.Key == Key.NumPad8) {
				number = 8;
			}
			if (e.Key == Key.D9) {
				number = 9;
			}
			if (e.Key == Key.NumPad9) {
				number = 9;
			}
			return number;
		}

		#endregion // Public methods
	}
}
