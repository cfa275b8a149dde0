/*
 * Hosts a 3D viewport, `_Viewport1`, and keeps its camera in step with the `Viewer3DContent` held
 * in the `Current3DContent` dependency property. The constructor reads the viewer configuration
 * once and copies camera defaults into `CameraContainer`, where `SetDefaultView`, `Switch2DView`
 * and the button handlers read them back. When the content changes, the control moves its
 * zoom-extents weak listener to the new content, binds the view buttons to their view-models and
 * hands the model objects to the viewport. View buttons, touch, drop and the up/down move button
 * all route through handlers that call into the content or turn the camera. `Initialized`,
 * `Loaded` and `SizeChanged` share two flags so that the default view and a zoom-to-fit each run
 * once per initialization.
 */
namespace MiveTra.Base.UI.Graphics.Viewer3D
{
	#region Using

	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Media.Media3D;

	using HelixToolkit.Wpf;

	using MiveTra.Base.UI.Controls;
	using MiveTra.Base.UI.Graphics.Content3D.Enums;
	using MiveTra.Base.UI.Graphics.Viewer3D.Camera;
	using MiveTra.Base.UI.Graphics.Viewer3D.ControlContent;
	using MiveTra.Base.UI.Graphics.Viewer3D.Configuration;
	using MiveTra.Base.UI.Graphics.Viewer3D.Enums;
	using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
	using MiveTra.Base.UI.Graphics.Viewer3D.InternalResources;

	#endregion

	/// <summary>
	/// Interaction logic for Viewer3DControl.xaml
	/// </summary>
	public partial class Viewer3DControl : UserControl, IWeakEventListener
	{
		#region Fields

		/// <summary>
		/// The Current3DContent property.
		/// </summary>
		public static readonly DependencyProperty Viewer3DContentProperty = DependencyProperty.Register(
			"Current3DContent", 
			typeof(Viewer3DContent), 
			typeof(Viewer3DControl), 
			new PropertyMetadata(null, Current3DContentChanged));
		/// <summary>
		/// Holds the camera object the viewport had at construction; because the field is readonly,
		/// it keeps referring to that object even if the viewport's camera is later replaced.
		/// </summary>
		private readonly ProjectionCamera _ActivePerspectiveCamera;
		/// <summary>
		/// Set by Viewport1Initialized and cleared by the first Viewport1OnLoaded, so the default
		/// view and zoom extents on load are applied once per initialization.
		/// </summary>
		private bool _IsInitialized;
		/// <summary>
		/// False after initialization until the first size change, which then triggers one
		/// non-animated zoom extents; later resizes leave the camera alone.
		/// </summary>
		private bool _IsSizeChanged;
		/// <summary>
		/// Last NumericValue seen from the move UpDown, starting at 0; each click compares against
		/// it to tell whether the value went up or down.
		/// </summary>
		private double _CurrentMoveValue;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the Viewer3DControl class.
		/// </summary>
		public Viewer3DControl()
		{
			// Must run first, because the named XAML elements such as _Viewport1 are only assigned
			// during InitializeComponent.
			this.InitializeComponent();

			// Load camera settings from xml config file
			Viewer3DConfig viewerConfig = ConfigHelper.GetViewer3DConfig();
			// Reads the camera after InitializeComponent, so this is whatever camera the XAML gave
			// the viewport.
			this._ActivePerspectiveCamera = this._Viewport1.Camera;

			// ViewPort mouse handling
			this._Viewport1.RotateGesture = new MouseGesture(MouseAction.RightClick, ModifierKeys.Control);
			this._Viewport1.PanGesture = new MouseGesture(MouseAction.MiddleClick, ModifierKeys.Control);
			this._Viewport1.ZoomGesture = new MouseGesture(MouseAction.LeftClick, ModifierKeys.Control);

			// Camera constants
			CameraContainer.AnimationTimeInMilliseconds = viewerConfig.Camera.AnimationTimeInMilliseconds;

			// Camera 2D default look directions
			CameraContainer.DefaultLookDirection2DTop = 
				TransformationHelper.GetVector3DFromCoordinate3D(viewerConfig.Camera.DefaultLookDirection2D);

			// Camera 3D default look direction
			CameraContainer.DefaultLookDirection3D =
				TransformationHelper.GetVector3DFromCoordinate3D(viewerConfig.Camera.DefaultLookDirection3D);

			// Camera Up direction
			CameraContainer.DefaultUpDirection2DTop = 
				TransformationHelper.GetVector3DFromCoordinate3D(viewerConfig.Camera.DefaultUpDirection2D);
			// These are written into CameraContainer rather than into the instance, so the values
			// read by SetDefaultView, Switch2DView and the zoom-extents path come from there.
			CameraContainer.DefaultUpDirection3D = TransformationHelper.GetVector3DFromCoordinate3D(
				viewerConfig.Camera.DefaultUpDirection3D);

			// Fast access to working camera
			CameraContainer.WorkingCamera = this._Viewport1.Camera;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets ActivePerspectiveCamera.
		/// </summary>
		public ProjectionCamera ActivePerspectiveCamera
		{
			get
			{
				return this._ActivePerspectiveCamera;
			}
		}

		/// <summary>
		/// Gets or sets Current3DContent. PropertyChanged: Current3DContentChanged
		/// </summary>
		public Viewer3DContent Current3DContent
		{
			get
			{
				return (Viewer3DContent)this.GetValue(Viewer3DContentProperty);
			}

			set
			{
				this.SetValue(Viewer3DContentProperty, value);
			}
		}

		#endregion

		#region Implemented Interfaces

		#region IWeakEventListener

		/// <summary>
		/// IWEakEventListener implementation.
		/// </summary>
		/// <param name="managerType">Specific event type.</param>
		/// <param name="sender">Invoker of event.</param>
		/// <param name="e">EventArgs, possible additional values.</param>
		/// <returns>True if WeakEvent processed, otherwise False.</returns>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Only zoom-extents notifications are acted on; any other manager type is still
			// reported as handled.
			if (managerType == typeof(ZoomExtentsWeakEventManager))
			{
				var viewer3DContent = sender as Viewer3DContent;
				// A notification from a content object while this control shows no content is
				// acknowledged without zooming.
				if ((this.Current3DContent == null) && (viewer3DContent != null))
				{
					// no zoom extents for BrowserContent
					return true;
				}

				// For 2D-only content, rotation is switched off and the camera is turned to the
				// "_BtnViewTop" button's directions before fitting, so ViewButtonsByName is
				// expected to hold that key.
				if ((this.Current3DContent != null) && this.Current3DContent.Show2DViewOnly)
				{
					this._Viewport1.IsRotationEnabled = false;
					CameraHelper.ChangeDirection(
						this._Viewport1.Camera,
						this.Current3DContent.ViewButtonsByName["_BtnViewTop"].LookDirection, 
						this.Current3DContent.ViewButtonsByName["_BtnViewTop"].UpDirection, 
						CameraContainer.AnimationTimeInMilliseconds);
				}
				
				// Animated zoom-to-fit, using the shared animation time.
				this.ZoomExtents(true);
			}

			return true;
		}
		#endregion

		#endregion

		#region Methods

		#region Eventhandling

		#region Dependency properties
		/// <summary>
		/// Dependency-property callback; it runs on every change of Current3DContent, including a
		/// change to null.
		/// </summary>
		private static void Current3DContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var viewer3DSpecific = d as Viewer3DControl;
			if (viewer3DSpecific != null)
			{
				var viewer3DContentOld = e.OldValue as Viewer3DContent;
				if (viewer3DContentOld != null)
				{
					// Unregistering the old content stops its zoom-extents notifications from
					// reaching this control.
					ZoomExtentsWeakEventManager.RemoveListener(viewer3DContentOld, viewer3DSpecific);
				}

				var viewer3DContent = e.NewValue as Viewer3DContent;
				if (viewer3DContent != null)
				{
					ZoomExtentsWeakEventManager.AddListener(viewer3DContent, viewer3DSpecific);

					// Each view button follows the visibility of its view-model.
					foreach (var viewButton in viewer3DContent.ViewButtonsByName)
					{
						// Keys of ViewButtonsByName are looked up as element names in the XAML;
						// keys that do not name an ImageButton are skipped.
						var imageButton = viewer3DSpecific.FindName(viewButton.Key) as ImageButton;
						if (imageButton != null)
						{
							// Binds to the "Visibility" property of the button's view-model, so
							// the view-model alone decides whether the button is shown.
							imageButton.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("Visibility") { Source = viewButton.Value });
						}
					}

					// The move button likewise shows only while a movable object is active.
					viewer3DSpecific._BtnMoveUpDown.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("Visibility") { Source = viewer3DContent.MoveUpDownButton });
				}

				// Null content clears the viewport's items instead of leaving the previous models
				// displayed.
				viewer3DSpecific._Viewport1.ItemsSource = viewer3DContent != null ? viewer3DContent.Model3DObjects : null;
			}
		}
		#endregion

		/// <summary>
		/// Does nothing when there is no content; otherwise it picks the 2D start direction or the
		/// shared 3D default and records the mode in CameraContainer.IsView2DOnly.
		/// </summary>
		private void SetDefaultView(bool isAnimated)
		{
			// An animation time of 0 makes the camera change immediately.
			var animation = 0.0;
			if (isAnimated)
			{
				animation = CameraContainer.AnimationTimeInMilliseconds;
			}

			if (this.Current3DContent != null)
			{
				if (this.Current3DContent.Show2DViewOnly)
				{
					this.Switch2DView(this.Current3DContent.StartDirectionView2D, animation);
					CameraContainer.IsView2DOnly = true;
				}
				else
				{
					CameraHelper.ChangeDirection(
						this._Viewport1.Camera,
						CameraContainer.DefaultLookDirection3D,
						CameraContainer.DefaultUpDirection3D,
						animation);
					CameraContainer.IsView2DOnly = false;
				}
			}
		}

		/// <summary>
		/// Maps a 2D direction to the matching pair of shared look and up vectors; Unknown is
		/// treated as Top, and a value matching no case leaves the camera unchanged.
		/// </summary>
		private void Switch2DView(View2DDirectionType directionType, double animationTimeInMilliseconds)
		{
			switch (directionType)
			{
				case View2DDirectionType.Top:
				case View2DDirectionType.Unknown:
					{
						CameraHelper.ChangeDirection(
							this._Viewport1.Camera,
							CameraContainer.DefaultLookDirection2DTop,
							CameraContainer.DefaultUpDirection2DTop,
							animationTimeInMilliseconds);
						break;
					}

				case View2DDirectionType.Front:
					{
						CameraHelper.ChangeDirection(
							this._Viewport1.Camera,
							CameraContainer.DefaultLookDirection2DFront,
							CameraContainer.DefaultUpDirection2DFront,
							animationTimeInMilliseconds);
						break;
					}

				case View2DDirectionType.Left:
					{
						CameraHelper.ChangeDirection(
							this._Viewport1.Camera,
							CameraContainer.DefaultLookDirection2DLeft,
							CameraContainer.DefaultUpDirection2DLeft,
							animationTimeInMilliseconds);
						break;
					}

				case View2DDirectionType.Right:
					{
						CameraHelper.ChangeDirection(
							this._Viewport1.Camera,
							CameraContainer.DefaultLookDirection2DRight,
							CameraContainer.DefaultUpDirection2DLeft,
							animationTimeInMilliseconds);
						break;
					}

				case View2DDirectionType.Back:
					{
						CameraHelper.ChangeDirection(
							this._Viewport1.Camera,
							CameraContainer.DefaultLookDirection2DBack,
							CameraContainer.DefaultUpDirection2DBack,
							animationTimeInMilliseconds);
						break;
					}

				case View2DDirectionType.Bottom:
					{
						CameraHelper.ChangeDirection(
							this._Viewport1.Camera,
							CameraContainer.DefaultLookDirection2DBottom,
							CameraContainer.DefaultUpDirection2DBottom,
							animationTimeInMilliseconds);
						break;
					}
			}
		}

		private void ViewButtonClick(object sender, RoutedEventArgs e)
		{
			if (this.Current3DContent != null)
			{
				// Captured before the popup may be closed below, so the neutral button toggles
				// from the state the user saw. Example: with the popup open and AllowPopupStayOpen
				// false, it is closed at once and then set to !true, so it stays closed; if it was
				// closed, it opens.
				bool isPopupOpen = this._PopupViews3D.IsOpen;
				if (!this.Current3DContent.AllowPopupStayOpen)
				{
					this._PopupViews3D.IsOpen = false;
				}

				var button = sender as ImageButton;
				// Buttons whose names are not keys in ViewButtonsByName only have the
				// popup-closing effect above.
				if ((button != null) && this.Current3DContent.ViewButtonsByName.ContainsKey(button.Name))
				{
					if (this.Current3DContent.ViewButtonsByName[button.Name].ButtonType.Equals(ButtonType.ViewRotate))
					{
						this._Viewport1.IsRotationEnabled = true;
					}
					else if (this.Current3DContent.ViewButtonsByName[button.Name].ButtonType.Equals(ButtonType.ViewNeutral))
					{
						// The neutral button opens and closes the popup with the other views.
						this._PopupViews3D.IsOpen = !isPopupOpen;
					}
					else if (this.Current3DContent.ViewButtonsByName[button.Name].ButtonType.Equals(
						ButtonType.ViewZoomExtents))
					{
						// The content is told first; fading is then turned off, the zoom selection
						// is cleared, and 2D-only content is returned to its start direction with
						// rotation off.
						this.Current3DContent.ActivateZoomExtents();

						if (this.Current3DContent != null)
						{
							if (this.Current3DContent.IsFadingActive)
							{
								this.Current3DContent.FadeObjects(false);
							}

							this.Current3DContent.IsSelectedForZoom = false;
							if (this.Current3DContent.Show2DViewOnly)
							{
								this._Viewport1.IsRotationEnabled = false;
								this.Switch2DView(
									this.Current3DContent.StartDirectionView2D, 
									CameraContainer.AnimationTimeInMilliseconds);
							}
						}
					}
					else
					{
						// Buttons flagged IsZoomExtents fit the scene without animation before any
						// direction change below.
						if (this.Current3DContent.ViewButtonsByName[button.Name].IsZoomExtents)
						{
							this.ZoomExtents(false);
							this.Current3DContent.IsSelectedForZoom = false;
						}

						if (this.Current3DContent.ViewButtonsByName[button.Name].ButtonType.Equals(
							ButtonType.ViewDefault))
						{
							this.SetDefaultView(true);
							this.Current3DContent.IsSelectedForZoom = false;
						}
						else
						{
							// Turning to a fixed view keeps rotation locked for 2D-only content;
							// only the rotate button re-enables it.
							if (this.Current3DContent.Show2DViewOnly)
							{
								this._Viewport1.IsRotationEnabled = false;
							}
							
							// Every other view button turns the camera to its own look and up
							// directions.
							CameraHelper.ChangeDirection(
								this._Viewport1.Camera,
								this.Current3DContent.ViewButtonsByName[button.Name].LookDirection,
								this.Current3DContent.ViewButtonsByName[button.Name].UpDirection,
								CameraContainer.AnimationTimeInMilliseconds);
						}
					}
				}
			}
		}

		private void ViewPort1PreviewTouchDown(object sender, RoutedEventArgs e)
		{
			var eventArgs = e as TouchEventArgs;
			if ((eventArgs != null) && this._PopupViews3D.IsOpen)
			{
				// While the popup is open, the touch device is captured by this control, so its
				// further touch events go to the control instead of the viewport.
				eventArgs.TouchDevice.Capture(this);
			}
		}

		#endregion

		#region ViewPort specific handling

		private void Viewport1OnLoaded(object sender, RoutedEventArgs e)
		{
			// Runs its body only after Viewport1Initialized has set the flag; the flag is then
			// cleared, so later loads keep the current camera.
			if (this._IsInitialized)
			{
				this.SetDefaultView(false);
				this.ZoomExtents(false);
				this._IsInitialized = false;
			}
		}

		private void Viewport1OnUnloaded(object sender, RoutedEventArgs e)
		{
		}

		#endregion

		#region ZoomExtents

		/// <summary>
		/// Fits the scene, with animation time 0 when isAnimated is false, then rescales the
		/// camera's X and Y components in one of three bands chosen from the resulting camera
		/// values.
		/// </summary>
		private void ZoomExtents(bool isAnimated)
		{
			if (isAnimated)
			{
				this._Viewport1.ZoomExtents(CameraContainer.AnimationTimeInMilliseconds);
			}
			else
			{
				this._Viewport1.ZoomExtents(0);
			}

			/*
			Workaround: Special case: view for ein 2D tafel does not show all required model objects, if default value is used --> therefor a different factor is used as workaround
			*/
			if ((Math.Abs(this._Viewport1.Camera.LookDirection.X) < 1) &&
				(Math.Abs(this._Viewport1.Camera.LookDirection.Y * 10) < 1) &&
				(Math.Abs(this._Viewport1.Camera.LookDirection.Z * 10) < 1) &&
				(Math.Abs(this._Viewport1.Camera.Position.X * 10) < 1) &&
				(Math.Abs(this._Viewport1.Camera.Position.Y * 10) < 1) &&
				(Math.Abs(this._Viewport1.Camera.Position.Z * 10) < 1))
			{
				// Chosen when |LookDirection.X| < 1 and every other component is below 0.1.
				// Example: LookDirection (0.5, 0.05, 0.02) and Position (0.05, 0.02, 0.01) become
				// (0.95, 0.07, 0.02) and (0.095, 0.028, 0.01); Z is never scaled.
				this._Viewport1.Camera.LookDirection = new Vector3D(
					this._Viewport1.Camera.LookDirection.X * 1.9,
					this._Viewport1.Camera.LookDirection.Y * 1.4,
					this._Viewport1.Camera.LookDirection.Z);
				this._Viewport1.Camera.Position = new Point3D(
					this._Viewport1.Camera.Position.X * 1.9,
					this._Viewport1.Camera.Position.Y * 1.4,
					this._Viewport1.Camera.Position.Z);
			}
			else if ((Math.Abs(this._Viewport1.Camera.LookDirection.X) < 1) &&
				(Math.Abs(this._Viewport1.Camera.LookDirection.Y) < 1) &&
				(Math.Abs(this._Viewport1.Camera.LookDirection.Z) < 1) &&
				(Math.Abs(this._Viewport1.Camera.Position.X) < 1) &&
				(Math.Abs(this._Viewport1.Camera.Position.Y) < 1) &&
				(Math.Abs(this._Viewport1.Camera.Position.Z) < 1))
			{
				// Chosen when every component is below 1 in magnitude but the tighter band above
				// did not match; X is scaled by 1.5 and Y by 1.1.
				this._Viewport1.Camera.LookDirection = new Vector3D(
					this._Viewport1.Camera.LookDirection.X * 1.5,
					this._Viewport1.Camera.LookDirection.Y * 1.1,
					this._Viewport1.Camera.LookDirection.Z);
				this._Viewport1.Camera.Position = new Point3D(
					this._Viewport1.Camera.Position.X * 1.5,
					this._Viewport1.Camera.Position.Y * 1.1,
					this._Viewport1.Camera.Position.Z);
			}
			else
			{
				// The configuration is read again on each call rather than cached.
				var zoomExtentsFactorLookDirection = ConfigHelper.GetViewer3DConfig().ZoomExtentsFactorLookDirection;
				var zoomExtentsFactorPosition = ConfigHelper.GetViewer3DConfig().ZoomExtentsFactorPosition;
				// Runs when either factor is non-zero, and then scales only X. Example: a look
				// factor of 0 with a position factor of 1.2 sets LookDirection.X to 0 and
				// multiplies Position.X by 1.2.
				if (!zoomExtentsFactorLookDirection.Equals(0) || !zoomExtentsFactorPosition.Equals(0))
				{
					this._Viewport1.Camera.LookDirection = new Vector3D(
						this._Viewport1.Camera.LookDirection.X * zoomExtentsFactorLookDirection,
						this._Viewport1.Camera.LookDirection.Y, 
						this._Viewport1.Camera.LookDirection.Z);
					this._Viewport1.Camera.Position = new Point3D(
						this._Viewport1.Camera.Position.X * zoomExtentsFactorPosition,
						this._Viewport1.Camera.Position.Y, 
						this._Viewport1.Camera.Position.Z);
				}
			}
		}

		private void Viewport1Initialized(object sender, EventArgs e)
		{
			// Arms the one-time default view on load and the one-time zoom on the first resize.
			this._IsInitialized = true;
			this._IsSizeChanged = false;
		}
		#endregion

		private void Viewport1Drop(object sender, DragEventArgs e)
		{
			var viewPort3D = sender as HelixViewport3D;
			if (viewPort3D != null)
			{
				// Asks for the drag data as a string, allowing conversion; null means no string
				// form was available, and the drop is then ignored.
				var dropObjectData = e.Data.GetData(DataFormats.StringFormat, true);
				if ((dropObjectData != null) && (Current3DContent != null))
				{
					Current3DContent.OnRemoveDropObjectIsActivated(dropObjectData);
				}
			}
		}

		/// <summary>
		/// Handles view port size changed event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ViewPort1SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Only the first size change after initialization fits the scene, without animation.
			if (!this._IsSizeChanged)
			{
				this.ZoomExtents(false);
				this._IsSizeChanged = true;
			}
		}

		private void BtnMoveUpDownClick(object sender, RoutedEventArgs e)
		{
			// The move button is expected to be an UpDown; any other sender, or no current
			// content, is ignored.
			var btnThin = sender as UpDown;
			if (this.Current3DContent != null && btnThin != null)
			{
				// The step set from the active object's joint is used when there is one.
				double increment = this.Current3DContent.MoveUpDownButton != null ? this.Current3DContent.MoveUpDownButton.Increment : btnThin.Increment;
				// The direction comes from comparing with the last seen value; an equal value
				// counts as a move down. Example: from 0, a NumericValue of 1 moves by +increment,
				// and going back from 1 to 0 moves by -increment.
				if (this._CurrentMoveValue < btnThin.NumericValue)
				{
					this.Current3DContent.MoveObject(increment);
				}
				else
				{
					this.Current3DContent.MoveObject((increment) * -1);	
				}

				// Stored after every handled click, so the next click compares against this value.
				this._CurrentMoveValue = btnThin.NumericValue;
			}
		}
		#endregion
	}
}
