/*
 * Singleton holding the player's settings in three groups: misc, control and audio. The
 * UserSettings constructor creates each group and resets it to defaults. The defaults are
 * sensitivity 0.5, inverted dragon Y on, advanced control and vibration off, both volumes 1, and
 * hints off. MiscSettings.Language stores nothing itself and reads and writes
 * LocalizationManager.CurrentLanguage, so SetDefault leaves the language as it is.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UserSettings : SingletonBase<UserSettings> 
    {
        public MiscSettings miscSettings;
        public ControlSettings controlSettings;

		public GameAudioSettings audioSettiings;
		
        public UserSettings()
        {
            miscSettings = new MiscSettings();
            miscSettings.SetDefault();

            controlSettings = new ControlSettings();
            controlSettings.SetDefault();
			
			audioSettiings = new GameAudioSettings();
			audioSettiings.SetDefault();
        }
    }

    public class ControlSettings
    {
        public bool useVibration;
        public float sensitivity;
        public bool isDragonInverseY;
        public bool isDragonAdvancedControl;

        /// <summary>
        /// A new instance keeps zero and false in every field until SetDefault is called.
        /// </summary>
        public ControlSettings()
        {
            
        }

        public void SetDefault()
        {
            sensitivity = 0.5f;
            isDragonInverseY = true;
            isDragonAdvancedControl = false;
            
            useVibration = false;
        }
    }
	
	public class GameAudioSettings
	{
		public float musicVolume;
		public float soundVolume;
		
		public GameAudioSettings()
		{
			
		}
		
		public void SetDefault()
		{
			musicVolume = 1f;
			soundVolume = 1f;
		}
	}
	
    public class MiscSettings
    {
        public bool showHint;

        /// <summary>
        /// Every MiscSettings instance shares this one language value.
        /// </summary>
        public LanguageOption Language
        {
            get
            {
                return LocalizationManager.CurrentLanguage;
            }
            set
            {
                LocalizationManager.CurrentLanguage = value;
            }
        }

        public MiscSettings()
        {
            
        }

        public void SetDefault()
        {
            showHint = false;
        }
    }
}
