/*
 * Backs a language picker. The constructor builds a fixed list of languages, each with a flag
 * brush, a three-letter name and a culture name. It sorts the list by name and preselects the
 * entry that matches the caller's culture. The view binds to Languages and SelectedLanguage, and
 * ApplyCommand sets DialogResult to true, which raises a property change and writes a debug log
 * entry when debug logging is on.
 */
using System;
using System.Linq;
using MiveTra.Base.UI;
using MiveTra.Base.UI.Windows;
using System.Windows;
using RenraTo.MakeST.UI.Data;
using System.Collections.ObjectModel;
using RenraTo.MakeST.UI.Themes.Resources;

namespace RenraTo.MakeST.UI.ViewModels
{
	internal class LanguageModel : NotifyPropertyChangedBase
	{
		#region Fields

		private ObservableCollection<LanguageSelectionData> _languages;
		/// <summary>
		/// Starts as an empty entry, so if no culture in the list matches the constructor argument,
		/// SelectedLanguage stays this placeholder instead of null.
		/// </summary>
		private LanguageSelectionData _selectedLanguage = new LanguageSelectionData();
		private bool? _DialogResult;
		private RelayCommand _applyCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LanguageModel"/> class.
		/// </summary>
		public LanguageModel(string actualLanguage)
		{
			// Entries are added in a fixed order here, but the order the view shows comes from the
			// sort after the last entry is added.
			var languageList = new ObservableCollection<LanguageSelectionData>();
			var langData = new LanguageSelectionData
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.GermanImage),
				Name = "DEU",
				CultureName = "de-DE"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData() {
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Denmark),
				Name = "DAN",
				CultureName = "da-DK"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Bulgaria),
				Name = "BUL",
				CultureName = "bg-BG"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Czech),
				Name = "CES",
				CultureName = "cs-CZ"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Greek),
				Name = "ELL",
				CultureName = "el-GR"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Spain),
				Name = "ESP",
				CultureName = "es-ES"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Finnish),
				Name = "FIN",
				CultureName = "fi-FI"
			};
			languageList.Add(langData);


			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.France),
				Name = "FRA",
				CultureName = "fr-FR"
			};
			languageList.Add(langData);


			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Hebrew),
				Name = "HEB",
				CultureName = "he-IL"
			};
			languageList.Add(langData);


			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Hungaria),
				Name = "HUN",
				CultureName = "hu-HU"
			};
			languageList.Add(langData);


			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Italia),
				Name = "ITA",
				CultureName = "it-IT"
			};
			languageList.Add(langData);


			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Japan),
				Name = "JPN",
				CultureName = "ja-JP"
			};
			languageList.Add(langData);


			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Netherlands),
				Name = "NLD",
				CultureName = "nl-NL"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Poland),
				Name = "POL",
				CultureName = "pl-PL"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Portugese),
				Name = "PTG",
				CultureName = "pt-PT"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Russia),
				Name = "RUS",
				CultureName = "ru-RU"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Sweden),
				Name = "SVE",
				CultureName = "sv-SE"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Turkey),
				Name = "TUR",
				CultureName = "tr-TR"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Chinese),
				Name = "CHS",
				CultureName = "zh-CN"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.English),
				Name = "ENU",
				CultureName = "en-US"
			};
			languageList.Add(langData);

			langData = new LanguageSelectionData()
			{
				Flag = GlobDef.GetDrawingBrushFromResources(FlagImages.Norwegian),
				Name = "NOR",
				CultureName = "nb-NO"
			};
			languageList.Add(langData);

			// Sorting by Name puts the 21 entries in order of their three-letter names, with BUL
			// first and TUR last. The sorted collection holds the same item objects as
			// languageList, so marking an item below affects the shown entry.
			Languages = new ObservableCollection<LanguageSelectionData>(languageList.OrderBy(i => i.Name));
			foreach (var item in Languages)
			{
				// Both sides are upper-cased, so an argument of "EN-us" selects the en-US entry.
				// actualLanguage must not be null, because it is upper-cased on each comparison.
				if (item.CultureName.ToUpperInvariant() == actualLanguage.ToUpperInvariant())
				{
					item.Selected = true;
					SelectedLanguage = item;
					// Stops at the first match. The culture names in the list are distinct, so at
					// most one item ever gets Selected set.
					break;
				}
			}
		}

		#endregion

		/// <summary>
		/// result of the dialog, set when the dialog is closed
		/// </summary>
		public bool? DialogResult
		{
			get { return _DialogResult; }
			set
			{
				_DialogResult = value;
				// The check keeps the log string from being built when debug logging is off.
				if (_Logger.IsDebugEnabled)
				{
					this._Logger.Debug("DialogResult set to (" + this._DialogResult + ")");
				}
				RaisePropertyChanged(() => DialogResult);
			}
		}



		/// <summary>
		/// List of supported languages
		/// </summary>
		public ObservableCollection<LanguageSelectionData> Languages
		{
			get { return _languages; }
			set
			{
				_languages = value;
				RaisePropertyChanged(() => Languages);
			}
		}


		/// <summary>
		/// Setting this after construction does not change any item's Selected flag; only the
		/// constructor marks one item.
		/// </summary>
		public LanguageSelectionData SelectedLanguage
		{
			get { return _selectedLanguage; }
			set
			{
				_selectedLanguage = value;
				RaisePropertyChanged(() => SelectedLanguage);
			}
		}

		#region ApplyCommand

		public RelayCommand ApplyCommand
		{
			// The command is created on first access and reused afterwards, so every binding sees
			// the same instance.
			get { return _applyCommand ?? (_applyCommand = new RelayCommand(OnApplyCommand, CanExecuteApplyCommand)); }
		}

		/// <summary>
		/// check, if the command can be executed
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private static bool CanExecuteApplyCommand(object parameter)
		{
			// Always returns true, so Apply is enabled whatever is selected, including the empty
			// placeholder entry.
			return true;
		}

		private void OnApplyCommand(object parameter)
		{
			// Applying only sets DialogResult; it neither reads nor changes SelectedLanguage.
			DialogResult = true;
		}

		#endregion

	}
}
