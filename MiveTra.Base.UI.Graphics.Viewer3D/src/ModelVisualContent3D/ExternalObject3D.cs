/*
 * Loads an externally stored 3D model for a component. LoadContent resolves a file from Name
 * through FileNameHelper and imports it with HelixToolkit's ModelImporter. It keeps a clone of the
 * loaded model so default materials can be restored later, then applies the state-dependent
 * colouring from the base class. When the file cannot be resolved or does not exist, the missing
 * name or path is recorded in FileNameNotFound instead of throwing.
 */
using System;
using System.IO;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using HelixToolkit.Wpf;
using MiveTra.Base.Logging;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;


namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
		public class ExternalObject3D : Object3D, IAssignable
		{
				#region Properties, Indexers
				
				public LoadedComponent LoadedComponent { get; set; }

				private String _FileNameNotFound;
				public String FileNameNotFound { get { return _FileNameNotFound; } }
				#endregion

				#region Constructor

				public ExternalObject3D()
				{
				}

				public ExternalObject3D(Transform3D transform3D, Component3DSingle singleComponent)
					: base(transform3D, singleComponent)
				{
				}

				#endregion

				#region Functions

				private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ExternalObject3D));

				public sealed override void LoadContent()
				{
						// Cleared on every call so a missing-file entry from an earlier load does
						// not survive a successful one.
						_FileNameNotFound = String.Empty;
						FileInfo fileInfo = FileNameHelper.GetFileInfoForExternalContent(Name);
						if (fileInfo != null)
						{
								if (fileInfo.Exists)
								{
										FileName = Name;
										try
										{
												Content = new ModelImporter().Load(fileInfo.FullName, (Dispatcher)null, false, true, 0d);
												//setting backup of model to restore color information for reset to default
												Model3DClone = Content.Clone();
												//create material for 3Dinformation only
												if (!IsSelectable)
												{
														// Non-selectable objects get the image material
														// named by their CompositeMaterial before state
														// colouring is applied.
														CreateMaterial();
												}

												AssignMaterialToModel();

												_Logger.Debug("Component loaded: " + Name);
										}
										catch(Exception ex)
										{
												// A failed import is only logged and
												// FileNameNotFound stays empty, so that property
												// does not reveal a damaged file.
												_Logger.Error("File is damaged: " + fileInfo.FullName,ex.InnerException);
										}
								}
								else
								{
										_FileNameNotFound = fileInfo.FullName;
								}
						}
						else
						{
							_FileNameNotFound = Name;
						}
				}

				#endregion

				#region IAssignable Members

				public String FileName { get; set; }
				public Boolean IsAssigned { get; set; }
				public Object AssignedContent { get; set; }
				#endregion
		}
}
