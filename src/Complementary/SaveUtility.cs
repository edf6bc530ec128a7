/*
 * Singleton that saves and loads the game state as one JSON string under a single PlayerPrefs key,
 * exposing IsBusy and State so polling states can wait for the result. Each static entry point
 * marks it busy with State NOT_INITIALIZED, then does the work in the same call. Saving serializes
 * StatusManager's JSON tree. Loading parses the stored string back into StatusManager, or, when
 * the key is absent, saves the current state to create it. Both paths end by setting State to
 * SUCCESS and clearing IsBusy.
 */
using UnityEngine;

using TelmeLor.Framework;

namespace TelmeLor.Complementary 
{
    public class SaveUtility : SingletonMonoBase<SaveUtility>
    {
        private const int kSaveDataMaxSize = 128;


        private int saveSlot;
        private bool _isBusy;
        private UIScreenAutoSave autoSaveScreen;

        #region Save Header Data

        private int slotCount = 1;
        private string iconPath = string.Empty;
        private string title = "Entwined™";
        private string subTitle = string.Empty;
        private string detail = string.Empty;

        #endregion

        /// <summary>
        /// Read by LoadSave, which waits until IsBusy is false before acting on it.
        /// </summary>
        LoadSaveState _state;
        private bool isNotOwner;

        #region class properties

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
        }

        public LoadSaveState State
        {
            get
            {
                return _state;
            }
        }

        public bool IsNotOwner
        {
            get
            {
                return isNotOwner;
            }
        }

        #endregion

        #region class overrides

        public override void InitOnce()
        {
            if (isInitOnceDone == false)
            {
                
            }

            base.InitOnce();
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        #endregion

        #region MonoBehavior

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected virtual void Update()
        {
            
        }

        #endregion

        #region Load

        public static void LoadGameData()
        {
            // Starting from beginning
            SaveUtility.Instance._isBusy = true;
            SaveUtility.Instance._state = LoadSaveState.NOT_INITIALIZED;

            SaveUtility.Instance.LoadPlayerPrefsData();
        }


		void LoadPlayerPrefsData()
		{
            // With no stored key, the current in-memory state is saved so later loads find the
            // key.
            if (PlayerPrefs.HasKey("EntwinedSaveData"))
            {
                string data = PlayerPrefs.GetString("EntwinedSaveData");

                // StatusManager takes the parsed tree; IsBusy stays true until the state is
                // updated.
                JSONNode rootNode = JSON.Parse(data);
                StatusManager.UpdateState(rootNode);

                SaveUtility.Instance._state = LoadSaveState.SUCCESS;
                _isBusy = false;

            }
            else
            {
                SaveGameData();
            }
		}
		#endregion


		#region Save
		void SavePlayerPrefsData()
		{
            // The whole state is written as one string, replacing whatever was stored under the
            // key.
            JSONNode rootNode = StatusManager.getJsonNode();
            string save = rootNode.ToString();

            PlayerPrefs.SetString("EntwinedSaveData", save);
            SaveUtility.Instance._state = LoadSaveState.SUCCESS;
            _isBusy = false;
		}

		public static void SaveGameData()
		{
			SaveUtility.Instance._isBusy = true;
			SaveUtility.Instance._state = LoadSaveState.NOT_INITIALIZED;

			SaveUtility.Instance.SavePlayerPrefsData();
		}

        /// <summary>
        /// Takes the same steps as SaveGameData, writing StatusManager's current state over the
        /// stored data.
        /// </summary>
        public static void DeleteAndSave()
        {
            SaveUtility.Instance._isBusy = true;
            SaveUtility.Instance._state = LoadSaveState.NOT_INITIALIZED;

            SaveUtility.Instance.SavePlayerPrefsData();
        }
		#endregion
    }

}
