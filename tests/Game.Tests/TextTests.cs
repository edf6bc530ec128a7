using System.IO;
using System.Linq;
using TelmeLor;
using TelmeLor.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TextTests
	{
		[Fact]
		public void CreditsFileGivesLinesOfEachTypeAndSkipsTheHeader()
		{
			Engine.Boot();
			var credits = CreditsManager.credits;
			Assert.Equal(new[] { CreditsLineType.Single, CreditsLineType.Empty, CreditsLineType.Double, CreditsLineType.Double, CreditsLineType.Empty, CreditsLineType.Single },
				credits.Select(c => c.type));
			Assert.Equal("Credits", credits[0].textTitle);
			Assert.Equal(new[] { "Gameplay team", "Engine team" }, credits[2].textNames);
			Assert.Equal("Programming", credits[2].textTitle);
			Assert.Equal(2, credits[4].value);
		}

		[Fact]
		public void LocalizedTextsLoseTheirMarkupAndFollowTheLanguage()
		{
			Engine.Boot();
			Assert.Equal("Flying control\nY inverse", LocalizationManager.GetText("FLYING_CONTROL_Y_INVERSE"));
			Assert.Equal("Score {0} to unlock", LocalizationManager.GetText("UNLOCK_SCORE"));
			Assert.Equal("Press \"Start\"", LocalizationManager.GetText("PRESS_START"));
			// A missing key gives null, not the key itself.
			Assert.Null(LocalizationManager.GetText("NO_SUCH_KEY"));

			LocalizationManager.CurrentLanguage = LanguageOption.French;
			Assert.Equal("Appuyez sur \"Start\"", LocalizationManager.GetText("PRESS_START"));
			Assert.Equal("Marquez {0} pour débloquer", LocalizationManager.GetText("UNLOCK_SCORE"));
			// Language is static state, and other tests expect English_US.
			LocalizationManager.CurrentLanguage = LanguageOption.English_US;
		}

		[Fact]
		public void PlaceholdersAtTheStartOfATextAreNumberedToo()
		{
			Engine.Boot();
			string root = Resources.root;
			// Points loading at a scratch folder; the finally block restores the root and reloads,
			// so later tests see the shipped texts.
			Resources.root = Path.Combine(Application.persistentDataPath, "text-resources");
			Directory.CreateDirectory(Path.Combine(Resources.root, "Localization"));
			File.WriteAllText(Path.Combine(Resources.root, "Localization", "Localization.txt"),
				"<!>#\tKEY\tEnglish_US<!>#\tNAME\tEnglish<!>0\tLEAD\t[DNT:n] of [DNT:max]<!>0\tPAIR\t[DNT:a][DNT:b]");
			try
			{
				LocalizationManager.Init();
				LanguageDictionary english = LocalizationManager.LanguageDictionaries.Single(d => d.language == LanguageOption.English_US);
				Assert.Equal("{0} of {1}", english.dictionary["LEAD"]);
				Assert.Equal("{0}{1}", english.dictionary["PAIR"]);
			}
			finally
			{
				Resources.root = root;
				LocalizationManager.Init();
			}
		}
	}
}
