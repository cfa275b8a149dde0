/*
 * Base visual for components in the 3D viewer: it copies identity, layers, material, joint and
 * selection flags from a Component3DSingle, leaves loading of Content to derived classes, and
 * recolours that content when state flags change. State setters funnel into AssignMaterialToModel,
 * which restores original materials from Model3DClone, a copy of Content taken on its first call
 * unless a derived class already set one. Mouse and drag handlers toggle IsActivated, whose setter
 * drives recolouring and the zoom and active-object commands. Move shifts Content and its
 * SubObjects along a linear joint while tracking the accumulated offset.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows.Media.Animation;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Material;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Content3D.Enums;
using MiveTra.Base.UI.Graphics.Viewer3D.Camera;
using MiveTra.Base.UI.Graphics.Viewer3D.Configuration;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.Info;


namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
		public abstract class Object3D : ModelVisual3D, ICheckable
		{
				#region Fields

				/// <summary>
				/// Read once per instance; both constructors take the three opacity values below
				/// from it.
				/// </summary>
				private readonly Viewer3DConfig _Viewer3DConfig = ConfigHelper.GetViewer3DConfig();
				private Boolean _HasFault;
				private Boolean _HasWarning;

				private Boolean _IsSelectableForZoom;
				private Boolean _IsSelectableAsDropZone;
				private Boolean _IsSelectableForParent;

				private Boolean _IsActivated;
				private Boolean _IsLastActive;
				private Boolean _IsFaded;
				private Boolean _IsLabelStateActive;
				/// <summary>
				/// Set by DragEnter on this object's model and cleared after every Drop, so Drop
				/// only toggles activation after a matching enter.
				/// </summary>
				private Boolean _IsDragEnter;
				/// <summary>
				/// Mouse position recorded on button down and up; MouseLeave compares the current
				/// position against it to detect a drag.
				/// </summary>
				private Point _StartPoint;
				private CompositeMaterial _Material;
				/// <summary>
				/// Accumulated per-axis offset applied by Move; GetDistance uses it to decide
				/// whether a further step along an axis is still allowed.
				/// </summary>
				private Vector3D _MoveOrigin;
				/// <summary>
				/// Sum of every distance passed to Move, including steps that GetDistance turned
				/// into zero on all axes.
				/// </summary>
				private Double _CurrentMoveDistance;
				private readonly Collection<Object3D> _SubObjects;
				private readonly Double _StandardOpacity;
				private readonly Double _FadingOpacity;
				private readonly Double _ZoomZoneOpacity;
				private Joint _Joint;

				#endregion

				#region Constructor

				/// <summary>
				/// Leaves Component3D, Material and Joint null, so IsSelectable is false until
				/// selection flags are set later.
				/// </summary>
				protected Object3D()
				{
						// initialize member
						Name = string.Empty;
						ParentName = string.Empty;
						Layer = new Layer();
						DetailLayer = new Layer();
						Transform = new TranslateTransform3D { OffsetX = 0.0, OffsetY = 0.0, OffsetZ = 0.0 };
						_SubObjects = new Collection<Object3D>();
						_StandardOpacity = _Viewer3DConfig.Materials.StandardOpacity;
						_FadingOpacity = _Viewer3DConfig.Materials.FadingOpacity;
						_ZoomZoneOpacity = _Viewer3DConfig.Materials.ZoomZoneOpacity;
						View2DDirection = View2DDirectionType.None;
						AdditionalProperties = new Dictionary<String, Object>();
				}


				protected Object3D(Transform3D transform3D, Component3DSingle component3D)
				{
						// Created before the null check so the dictionary exists even when no
						// component is given.
						AdditionalProperties = new Dictionary<String, Object>();

						if(component3D != null)
						{
								Component3D = component3D;
								Name = component3D.Name;
								ParentName = component3D.ParentName;
								AdditionalId1 = component3D.AdditionalId1;
								AdditionalId2 = component3D.AdditionalId2;
								Layer = new Layer(component3D.Layer);
								DetailLayer = new Layer(component3D.DetailLayer);
								// At this point no selection flag or joint is set and Content is
								// not yet loaded, so the CreateMaterial call in the setter has no
								// effect; derived LoadContent code has to apply the material
								// itself.
								Material = component3D.Material;
								Transform = transform3D;
								Joint = Component3D.Joint;

								IsCheckable = component3D.IsCheckable;
								IsFreezable = component3D.IsFreezable;

								// IsInitialInvisible records the component's starting visibility;
								// IsVisible is copied separately below.
								if(!component3D.IsVisible)
								{
										IsInitialInvisible = true;
								}

								IsMultipleSelectable = component3D.IsMultipleSelectable;
								IsSelectableForParent = component3D.IsSelectableForParent;
								// These setters call AssignMaterialToModel, which does nothing
								// while Content is still null during construction.
								IsSelectableForZoom = component3D.IsSelectableWithZoom;
								IsVisible = component3D.IsVisible;
								IsSelectableAsDropZone = component3D.IsSelectableAsDropZone;
						}

						// Set whether or not component3D is null; Name, Layer and DetailLayer,
						// however, stay null when it is.
						_SubObjects = new Collection<Object3D>();
						_StandardOpacity = _Viewer3DConfig.Materials.StandardOpacity;
						_FadingOpacity = _Viewer3DConfig.Materials.FadingOpacity;
						_ZoomZoneOpacity = _Viewer3DConfig.Materials.ZoomZoneOpacity;

						View2DDirection = View2DDirectionType.None;
				}

				#endregion

				#region Properties, Indexers
	#pragma warning disable 693

				[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "for later use")]
	#pragma warning restore 693
				public Guid Id { get; internal set; }
				
				/// <summary>
				/// The private setter fixes the dictionary instance per object; only its entries
				/// change.
				/// </summary>
				public Dictionary<String, Object> AdditionalProperties { get; private set; }

				public Int32 AdditionalId1 { get; set; }

				public Int32 AdditionalId2 { get; set; }

				// used to map 3d polydata to model objects
				public String Name { get; set; }

				public String ParentName { get; set; }

				// used to fade with all other objects
				public Layer Layer { get; set; }

				// used to fade with all detail components with the same parent id
				public Layer DetailLayer { get; set; }

				// In plot rendering the offset of this object to detail object. For example: label for an object
				public Vector3D OffsetToDetail { get; set; }

				public View2DDirectionType View2DDirection { get; set; }

				public Component3DSingle Component3D { get; set; }

				/// <summary>
				/// Setting the material re-applies the image material right away for non-selectable
				/// objects that already have content; selectable ones are coloured by
				/// AssignMaterialToModel instead.
				/// </summary>
				public CompositeMaterial Material
				{
					get { return _Material; }
					set
					{
						_Material = value;
						if(!IsSelectable)
						{
								CreateMaterial();
						} 
					}
				}

				public ModelUIElement3D ModelUIElement { get; set; }
				public Joint Joint
				{
					get { return _Joint; }
					set { _Joint = value; }
				}

				internal RelayCommand ActiveObjectCommand { get; set; }

				internal RelayCommand ZoomObjectsCommand { get; set; }

				/// <summary>
				/// Snapshot of the loaded model. SetDefaultMaterialToGeometry copies materials back
				/// from it child by child, so it must keep the same child order as Content.
				/// </summary>
				internal Model3D Model3DClone { get; set; }

				public Boolean IsLabelStateActive
				{
					get { return _IsLabelStateActive; }
					set
					{
						_IsLabelStateActive = value;
						AssignMaterialToModel();
					}
				}

				public Boolean IsFreezable { get; set; }

				public Boolean IsLastActive
				{
					get { return _IsLastActive; }
					set
					{
						_IsLastActive = value;
						AssignMaterialToModel();
					}
				}

				/// <summary>
				/// True when any selection role applies or a non-zero joint exists;
				/// IsMultipleSelectable does not count.
				/// </summary>
				public Boolean IsSelectable
				{
					get
					{
						return _IsSelectableForZoom || HasJoint() || _IsSelectableAsDropZone || _IsSelectableForParent;
					}
				}

				/// <summary>
				/// Unlike the other selection flags, this setter does not recolour the model.
				/// </summary>
				public Boolean IsSelectableForParent
				{
					get { return _IsSelectableForParent; }
					set { _IsSelectableForParent = value; }
				}

				public Boolean IsMultipleSelectable { get; set; }

				public Boolean IsSelectableAsDropZone
				{
					get { return _IsSelectableAsDropZone; }
					set
					{
						_IsSelectableAsDropZone = value;
						AssignMaterialToModel();
					}
				}

				public Boolean IsCheckable { get; set; }

				// If the component with this flag is clicked the zoom function in 3D viewer is executed
				public Boolean IsSelectableForZoom
				{
					get { return _IsSelectableForZoom; }
					set
					{
						_IsSelectableForZoom = value;
						AssignMaterialToModel();
					}
				}

				/// <summary>
				/// Same as HasJoint, so an AngularJoint with a non-zero angle also counts as
				/// movable, although Move acts only on a LinearJoint.
				/// </summary>
				public Boolean IsMovable
				{
						get
						{
								return HasJoint();
						}
				}

				public Boolean HasFault
				{
						get
						{
								return _HasFault;
						} 
						set
						{
								_HasFault = value;
								// A fault first triggers the zoom command with this object, then
								// recolours; clearing the fault only recolours.
								if(_HasFault)
								{
										if (ZoomObjectsCommand != null)
										{
											ZoomObjectsCommand.Execute(this);
										}
								}
								AssignMaterialToModel();
						}
				}

				public Boolean HasWarning
				{
						get
						{
								return _HasWarning;
						}
						set
						{
								_HasWarning = value;
								AssignMaterialToModel();
						}
				}

				public Boolean IsVisible { get; set; }

				public Boolean IsInitialInvisible { get; set; }

				public Boolean IsActivated
				{
						get
						{
								return _IsActivated;
						}
						set
						{
							// Assigning the current value again does nothing, so recolouring and
							// commands run only on a real change.
							if (!_IsActivated.Equals(value))
							{
								_IsActivated = value;
								// Parent-selectable objects keep their colour on activation unless
								// they are also drop zones.
								if (!_IsSelectableForParent || _IsSelectableAsDropZone)
								{
									AssignMaterialToModel();
								}
								// Zoom runs only when activating; ActiveObjectCommand runs on both
								// activation and deactivation.
								if (IsSelectableForZoom && _IsActivated)
								{
									if (ZoomObjectsCommand != null)
									{
										ZoomObjectsCommand.Execute(this);
									}
								}
								if (ActiveObjectCommand != null)
								{
									ActiveObjectCommand.Execute(this);
								}
							}
						}
				}

				public Collection<Object3D> SubObjects { get { return _SubObjects; } }

				public Double CurrentMoveDistance { get { return _CurrentMoveDistance; } }

				public Boolean IsFaded
				{
					get { return _IsFaded; }
					set
					{
						_IsFaded = value;
						if (_IsFaded)
						{
							AssignMaterialToModel();
						}
						else
						{
							// Un-fading first restores original materials from Model3DClone, then
							// reapplies whatever state colouring still holds.
							SetDefaultMaterialToGeometry();
							AssignMaterialToModel();
						}
					}
				}

				#endregion

				#region Private Functions

				/// <summary>
				/// Returns distance unchanged when the joint spans this axis (jointSubstract
				/// non-zero) and the accumulated offset moveOrigin has not yet reached the bound in
				/// the move direction; otherwise returns 0. For a positive step the bound is the
				/// larger of jointDirection and jointOrigin, for a negative step the smaller.
				/// Example: direction 10, origin 0, moveOrigin 4, distance 2 gives 2, while
				/// moveOrigin 12 gives 0. The check is made before the step, so the offset can end
				/// up to one step past the bound.
				/// </summary>
				internal static Double GetDistance(Double distance, Double jointDirection, Double jointOrigin, Double jointSubstract, Double moveOrigin)
				{
						if (!jointSubstract.Equals(0))
						{
								if (distance > 0.0)
								{
										if (jointDirection > jointOrigin)
										{
												if (moveOrigin < jointDirection)
												{
														return distance;
												} 
										}
										else
										{
												if (moveOrigin < jointOrigin) 
												{
														return distance;
												}
										}
								}
								else
								{
										if (jointDirection > jointOrigin)
										{
												if (moveOrigin > jointOrigin) 
												{
														return distance;
												}
										}
										else
										{
												if (moveOrigin > jointDirection) 
												{
														return distance;
												}
										}
								}
						}
						return 0.0;
				}

				#endregion

				#region Functions

				public abstract void LoadContent();

				// moves object to the given direction up to a maximum of given distance
				internal void Move(Double distance)
				{
						// get joint from component
						LinearJoint linearJoint = Joint as LinearJoint;
					  Point3D scaleFactorFromTransform = TransformationHelper.GetScaleFactorFromTransform(Transform);
					
						if (linearJoint != null)
						{
								// get joint connector direction
								Vector3D directionJointConnector = TransformationHelper.GetScaledVector3DFromCoordinate3D(linearJoint.Connector.Direction, scaleFactorFromTransform);
								// get joint connector origiin
								Vector3D originJointConnector = TransformationHelper.GetScaledVector3DFromCoordinate3D(linearJoint.Connector.Origin, scaleFactorFromTransform);
								// get joint connector direction - joint connector origin
								Vector3D substractJointConnector = Vector3D.Subtract(directionJointConnector, originJointConnector);
								// result of distance * movement direction
								Vector3D dist = new Vector3D();

								// total move distance
								_CurrentMoveDistance += distance;

								// Only the Y scale is used, for example distance 5 with a Y scale
								// of 2 gives steps of 2.5. Every axis the joint spans receives
								// this full step rather than a projected share of it.
								Double scaledDistance = distance / scaleFactorFromTransform.Y;
								
								dist.X = GetDistance(scaledDistance, directionJointConnector.X, originJointConnector.X, substractJointConnector.X, _MoveOrigin.X);
								_MoveOrigin.X += dist.X;

								
								dist.Y = GetDistance(scaledDistance, directionJointConnector.Y, originJointConnector.Y, substractJointConnector.Y, _MoveOrigin.Y);
								_MoveOrigin.Y += dist.Y;

								dist.Z = GetDistance(scaledDistance, directionJointConnector.Z, originJointConnector.Z, substractJointConnector.Z, _MoveOrigin.Z );
								_MoveOrigin.Z += dist.Z;

								// create new Transform3DGroup
								Transform3DGroup transform3DGroup = new Transform3DGroup();
								// create new TranslateTransform3D
								TranslateTransform3D tranlateTransform3D = new TranslateTransform3D(dist);
								// add transformation
								transform3DGroup.Children.Add(Content.Transform.Clone());
								transform3DGroup.Children.Add(tranlateTransform3D);
								// apply transformation
								Content.Transform = transform3DGroup;

								// Sub-objects get the same dist without a joint check of their
								// own, and each one's Content must be non-null.
								foreach (Object3D subObject in SubObjects)
								{
										// create new Transform3DGroup
										transform3DGroup = new Transform3DGroup();
										// add transformation
										transform3DGroup.Children.Add(subObject.Content.Transform.Clone());
										transform3DGroup.Children.Add(new TranslateTransform3D(dist));
										// apply transformation
										subObject.Content.Transform = transform3DGroup;
								}
						}
				}

				/// <summary>
				/// The checks run in sequence and each may overwrite the previous material, so
				/// priority from lowest to highest is fault or warning, drop zone, zoom zone,
				/// movable, faded. Example: an activated drop zone that is also faded ends in the
				/// fading colour. Nothing happens until Content exists.
				/// </summary>
				internal void AssignMaterialToModel()
				{
						if (Content != null)
						{
								// The first call after content is set captures its current
								// materials as the defaults to restore.
								if (Model3DClone == null)
								{
										Model3DClone = Content.Clone();
								}

								if (IsCheckable)
								{
										if (_HasWarning || _HasFault)
										{
												Brush brush = MaterialInfo.ComponentBrush;
												if (_HasWarning)
												{
														brush = MaterialInfo.WarningBrush;
												}
                        
												// Fault wins over warning because it is assigned
												// last.
												if (_HasFault)
												{
														brush = MaterialInfo.ErrorBrush;
												}

												// The animated group is the front material; back
												// faces get a separate inside material.
												SetMaterialToGeometry(GetMaterialGroup(brush), MaterialHelper.CreateMaterial(MaterialInfo.InsideMaterial,100.0,255,true));
										}
										else
										{
												// A checkable object without fault or warning gets
												// its original materials back.
												SetDefaultMaterialToGeometry();
										}
								}

								if (IsSelectableAsDropZone)
								{
									if (_IsLabelStateActive)
									{
										// These brushes are cast to SolidColorBrush, so
										// MaterialInfo must supply solid brushes here. Label state
										// takes precedence over activation for drop zones.
										Material customMaterial = MaterialHelper.CreateMaterial(((SolidColorBrush)MaterialInfo.LabelStateBrush).Color,_StandardOpacity);
										SetMaterialToGeometry(customMaterial, customMaterial);
									}
									else if (_IsActivated)
									{
										if (_IsLastActive)
										{
												Material customMaterial = MaterialHelper.CreateMaterial(((SolidColorBrush)MaterialInfo.LastActivatedBrush).Color, _StandardOpacity);
												SetMaterialToGeometry(customMaterial, customMaterial);
										}
										else
										{
												Material customMaterial = MaterialHelper.CreateMaterial(((SolidColorBrush)MaterialInfo.SelectableActiveBrush).Color, _StandardOpacity);
												SetMaterialToGeometry(customMaterial, customMaterial);
										}
									}
									else
									{
										Material customMaterial = MaterialHelper.CreateMaterial(((SolidColorBrush)MaterialInfo.SelectableBrush).Color, _StandardOpacity);
										SetMaterialToGeometry(customMaterial, customMaterial);
									}
								}

								if (IsSelectableForZoom)
								{
									if (_IsActivated)
									{
										Material customMaterial = MaterialHelper.CreateMaterial(((SolidColorBrush)MaterialInfo.SelectableActiveBrush).Color,_ZoomZoneOpacity);
										SetMaterialToGeometry(customMaterial, customMaterial);
									}
									else
									{
											Material customMaterial = MaterialHelper.CreateMaterial(((SolidColorBrush)MaterialInfo.SelectableBrush).Color, _ZoomZoneOpacity);
											SetMaterialToGeometry(customMaterial, customMaterial);
									}
								}

								if (IsMovable)
								{
										if (_IsActivated)
										{
												Material customMaterial = MaterialHelper.CreateMaterial(((SolidColorBrush)MaterialInfo.SelectableForMoveActiveBrush).Color, _StandardOpacity);
												SetMaterialToGeometry(customMaterial, customMaterial);
										}
										else
										{
												// An inactive movable object is reset to its
												// original materials, undoing any drop-zone or zoom
												// colour set just above.
												SetDefaultMaterialToGeometry();
										}
								}

								if (_IsFaded)
								{
										Material customMaterial = MaterialHelper.CreateMaterial(MaterialInfo.DefaultColor, _FadingOpacity);
										SetMaterialToGeometry(customMaterial, customMaterial);
								}

						}
				}

				/// <summary>
				/// Applies the image material to both faces; it needs a material name and loaded
				/// Content, otherwise the model is left untouched.
				/// </summary>
				internal void CreateMaterial()
				{
						if(_Material != null && !String.IsNullOrEmpty(_Material.DefaultMaterial) && Content != null)
						{
								Material material = ComponentMaterialHelper.GetImageMaterial(_Material.DefaultMaterial, _Material.DefaultMaterial);
								SetMaterialToGeometry(material, material);
						}
				}

				/// <summary>
				/// Animates the passed brush itself from the component colour to its own colour
				/// with auto-reverse for 3.5 repeats, so it stops on the target colour. Any brush
				/// that is not a SolidColorBrush yields an empty MaterialGroup.
				/// </summary>
				private static MaterialGroup GetMaterialGroup(Brush brush)
				{
						SolidColorBrush solidColorBrush = brush as SolidColorBrush;
						MaterialGroup materialGroup = new MaterialGroup();

						if (solidColorBrush != null)
						{
								ColorAnimation animateBrushColor = new ColorAnimation(MaterialInfo.ComponentColor, solidColorBrush.Color, TimeSpan.FromMilliseconds(CameraContainer.AnimationTimeInMilliseconds))
								{
										AutoReverse = true,
										RepeatBehavior = new RepeatBehavior(3.5) //it is better to have a number with a half (for end at the half of time)
								};


								brush.BeginAnimation(SolidColorBrush.ColorProperty, animateBrushColor);

								materialGroup.Children.Add(new DiffuseMaterial(brush));
								materialGroup.Children.Add(new SpecularMaterial(Brushes.White, 100));
						}

						return materialGroup;
				}

				/// <summary>
				/// Handles a Model3DGroup with direct GeometryModel3D children, or a single
				/// GeometryModel3D; nested groups are not traversed.
				/// </summary>
				private void SetMaterialToGeometry(Material material, Material backMaterial)
				{
						// geometry is model 3d group
						Model3DGroup modelGroup = Content as Model3DGroup;

						if (modelGroup != null)
						{
								foreach (Model3D model3D in modelGroup.Children)
								{
										GeometryModel3D geometryModel3D = model3D as GeometryModel3D;
										if (geometryModel3D != null)
										{
												// set new material 
												geometryModel3D.Material = material;
												geometryModel3D.BackMaterial = backMaterial;
										}
								}
						}

						// geometry is geometry model 3d
						GeometryModel3D geometryModelContent = Content as GeometryModel3D;

						if (geometryModelContent != null)
						{
								// set new material 
								geometryModelContent.Material = material;
								geometryModelContent.BackMaterial = backMaterial;
						}
				}

				/// <summary>
				/// Children of Content and Model3DClone are paired by index, so the clone needs at
				/// least as many children. Only front materials are restored; back materials keep
				/// the last state colour, and content that is a lone GeometryModel3D is left as it
				/// is.
				/// </summary>
				private void SetDefaultMaterialToGeometry()
				{
						// geometry is model 3d group
						Model3DGroup modelGroup = Content as Model3DGroup;
						Model3DGroup initialModelGroup = Model3DClone as Model3DGroup;

						if (modelGroup != null && initialModelGroup != null)
						{
								for(Int32 i = 0;i < modelGroup.Children.Count;i++)
								{
										GeometryModel3D geometryModel3D = modelGroup.Children[i] as GeometryModel3D;
										GeometryModel3D initialGeometryModel3D = initialModelGroup.Children[i] as GeometryModel3D;
										if (geometryModel3D != null && initialGeometryModel3D != null) 
										{
												geometryModel3D.Material = initialGeometryModel3D.Material;
										}
								}
						}
				}

				#endregion

				#region Events

				public void PreviewMouseLeftButtonDown(Object sender, MouseEventArgs e)
				{
						ModelUIElement3D elem = sender as ModelUIElement3D;
						if (e != null && elem != null)
						{
								// The press position is recorded only when the event belongs to
								// this object's model.
								if(elem.Model.Equals(Content))
								{
										_StartPoint = e.GetPosition(null);
								}
						}
				}

				public void PreviewMouseLeftButtonUp(Object sender, MouseEventArgs e)
				{
						ModelUIElement3D elem = sender as ModelUIElement3D;

						if (e != null)
						{
								// Updated for any sender before the model check.
								_StartPoint = e.GetPosition(null);
						}


						if (elem != null)
						{
								if(elem.Model.Equals(Content))
								{
										// Toggles activation on release, which runs the side
										// effects of the IsActivated setter.
										IsActivated = _IsActivated.Equals(false);
								}
						}
				}

				public void MouseLeave(Object sender, MouseEventArgs e)
				{
						if (e != null)
						{
								Point mousePosition = e.GetPosition(null);

								// Offset from the last press or release position; a drag starts
								// only when it exceeds the system drag thresholds while the left
								// button is still down.
								Vector diff = _StartPoint - mousePosition;
								ModelUIElement3D elem = sender as ModelUIElement3D;
								if(elem != null)
								{
										if(elem.Model.Equals(Content) && e.LeftButton.Equals(MouseButtonState.Pressed))
										{
												if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
												{
														// Only GeneratedCircularZone objects with an
														// assigned item can be dragged. The item name is the
														// drag payload, and the zone is activated before the
														// blocking DoDragDrop call.
														GeneratedCircularZone zone = this as GeneratedCircularZone;
														if (zone != null && zone.AssignedItemName != null)
														{
																if (!_IsActivated)
																{
																		IsActivated = true;
																}
																DragDrop.DoDragDrop(elem, zone.AssignedItemName, DragDropEffects.Move);
														}
												}
										}
								}
						}
				}

				public void DragEnter(Object sender, DragEventArgs e)
				{
						ModelUIElement3D elem = sender as ModelUIElement3D;
						if (e != null && elem != null)
						{
								if(elem.Model.Equals(Content))
								{
									e.Effects = DragDropEffects.Move;
									_IsDragEnter = true;
								}
						}
				}

				public void Drop(Object sender, DragEventArgs e)
				{
						ModelUIElement3D elem = sender as ModelUIElement3D;
						if (elem != null)
						{
								if(elem.Model.Equals(Content))
								{
										if(_IsDragEnter)
										{
												// Clearing the field directly and then setting true
												// through the setter means a drop always ends
												// activated and always runs the commands, even when
												// the object was already active.
												if (_IsActivated)
												{
														_IsActivated = false;
												}
												
												IsActivated = _IsActivated.Equals(false);
										}
								}
						}
						// Reset on every drop, whether or not it matched this model.
						_IsDragEnter = false;
				}
				#endregion

				/// <summary>
				/// A joint counts only when it has non-zero values: any non-zero connector
				/// coordinate for a LinearJoint, or a non-zero rotation or start angle for an
				/// AngularJoint. A null joint or one with all zeros gives false.
				/// </summary>
				internal Boolean HasJoint()
				{
						LinearJoint linearJoint = Joint as LinearJoint;
						Boolean result = false;
						// check joint for linear joints
						if (linearJoint != null)
						{
								
								if (!linearJoint.Connector.Direction.X.Equals(0) || !linearJoint.Connector.Direction.Y.Equals(0) || !linearJoint.Connector.Direction.Z.Equals(0) ||
								    !linearJoint.Connector.Origin.X.Equals(0) || !linearJoint.Connector.Origin.Y.Equals(0) || !linearJoint.Connector.Origin.Z.Equals(0))
								{
										result = true;
								}
						}

						// check joint for angular joints
						AngularJoint angularJoint = Joint as AngularJoint;
						if (angularJoint != null)
						{
								if (!angularJoint.RotationAngle.Equals(0) || !angularJoint.StartAngle.Equals(0))
								{
										result = true;
								}
						}

						return result;
				}
		}
}
