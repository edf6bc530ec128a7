/*
 * Plays a credits sequence on a material that cross-fades between two textures through its
 * _FromTex, _ToTex and _Ratio properties. After the screen comes in, one shared GeneralTimer
 * chains the steps mainCredit1, mainCredit2, scrollCredit and black, and starts the scroll partway
 * through. While scrolling, Update moves currentPointer at the stick-controlled scrollSpeed and
 * calls GetNextCredit each time the pointer reaches spawnY. GetNextCredit spawns pooled text lines
 * from CreditsManager.credits, then the logo groups after a fade to black. creditTextCount counts
 * live items and gates both the switch to logos and the final Quit, while Start or Back end the
 * sequence early.
 */
using UnityEngine;
using System;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenCredit : UIScreen
    {
        public GameObject textPrefab;

        /// <summary>
        /// Stick range for the speed: Update lerps from scrollSpeedMid toward scrollSpeedMin as the
        /// stick is pushed up, and toward scrollSpeedMax as it is pulled down.
        /// </summary>
        public float scrollSpeedMin;
        public float scrollSpeedMax;
        public float scrollSpeedMid;

        /// <summary>
        /// Update overwrites this every frame while scrolling, and Quit sets it to zero.
        /// </summary>
        [HideInInspector]
        public float scrollSpeed;

        /// <summary>
        /// currentPointer is reset to spawnY, and an item spawns each time the pointer climbs back
        /// to spawnY.
        /// </summary>
        public float spawnY;
        public float destroyY;

        /// <summary>
        /// mainCreditTime is how long each still background holds and mainCreditFadeTime how long
        /// each cross-fade takes; blackFadeTime is the fade to black before the logos.
        /// </summary>
        public float mainCreditTime = 3.6f;
        public float mainCreditFadeTime = 1.8f;
        public float blackFadeTime = 0.3f;
        /// <summary>
        /// singleColor is for Single lines with a nonzero value; nameColor is for Single lines with
        /// value 0 and for names under a Double title; titleColor is for Double titles.
        /// </summary>
        public Color singleColor;
        public Color titleColor;
        public Color nameColor;

        public Texture2D mainCredit1;
        public Texture2D mainCredit2;
        public Texture2D scrollCredit;
        public Texture2D black;

        public Renderer background;

        /// <summary>
        /// One timer runs the whole background chain and the black fade, because each callback
        /// restarts the timer it receives.
        /// </summary>
        GeneralTimer mainTimer = new GeneralTimer(true);

        /// <summary>
        /// An entry's value picks the row; the gap after a line is its size times endSpace, e.g.
        /// row 0 gives 6 × 6.5 = 39 units.
        /// </summary>
        public CreditLineInfo[] infoArray = new CreditLineInfo[]
        {
            new CreditLineInfo {titleSize = 6f, nameSize = 6f, endSpace = 6.5f},
            new CreditLineInfo {titleSize = 7f, nameSize = 7f, endSpace = 9f},
            new CreditLineInfo {titleSize = 7.5f, nameSize = 9f, endSpace = 10f},
            new CreditLineInfo {titleSize = 9f, nameSize = 9f, endSpace = 12f} 
        };

        public LogoCredit[] logos;

        float currentPointer;
        
        /// <summary>
        /// Spawned texts and logos that are still live: GetCreditObj and the logo spawn add one,
        /// OnCreditTextRecycle removes one.
        /// </summary>
        int creditTextCount = 0;

        /// <summary>
        /// isScrollStarted enables the speed and spawn logic in Update; isInScroll stays true while
        /// items remain to spawn and goes false after the last logo.
        /// </summary>
        bool isScrollStarted = false;
        bool isInScroll = false;

        /// <summary>
        /// Phases in order: names, then waiting for the names to clear (readyToLogoScroll), then
        /// logos after the black fade.
        /// </summary>
        bool isInNameScroll = false;
        bool readyToLogoScroll = false;
        bool isInLogoScroll = false;

        /// <summary>
        /// Index into CreditsManager.credits during the name phase; it is then reset to 0 and
        /// reused as the index into logos.
        /// </summary>
        int creditListIndex = 0;

        /// <summary>
        /// Position inside a Double entry: 0 means the title comes next, n means textNames[n - 1]
        /// comes next.
        /// </summary>
        int creditNameIndex = 0;

        public override void InitOnce()
        {
        	// Sets up the pool that GetCreditObj spawns from; OnDestroy destroys it.
        	RecycleManager.CreatePool(textPrefab, 10, true, 0);
        	
            base.InitOnce();
            
            // Logo groups are initialized once and stay hidden until the logo phase turns them on
            // one by one.
            for(int i = 0; i < logos.Length; ++i)
            {
            	logos[i].logoGroup.InitOnce();
            	logos[i].logoGroup.gameObject.SetActive(false);
            }
        }

        public override void Init()
        {
            // Starts each showing with the pair mainCredit1 to mainCredit2 at ratio 0.
            background.material.SetTexture("_FromTex", mainCredit1);
            background.material.SetTexture("_ToTex", mainCredit2);
            background.material.SetFloat("_Ratio", 0f);

            if (SingletonMonoBase<MainController>.Instance.isEndCredit)
            {
            }

            base.Init();
        }

        public override void Cleanup()
        {
        	mainTimer.Reset();

            base.Cleanup();
        }

        protected override void OnDestroy()
        {
            RecycleManager.DestroyPool(textPrefab);

            base.OnDestroy();
        }

        public override void OnBringInEnd()
        {
            // Starts the chain: hold for mainCreditTime, then OnFirstBackgroundSwitch.
            mainTimer.Start(mainCreditTime, OnFirstBackgroundSwitch, null, null, null);

            base.OnBringInEnd();
        }

        public override void Dismiss(Action<UIScreenBase<UIScreenType>> onDismissEndCallback)
        {
            // For end credits, the gameplay UI is cleaned up first and the state switch waits for
            // that callback; otherwise the switch happens at once.
            if (SingletonMonoBase<MainController>.Instance.isEndCredit)
            {
                SingletonMonoBase<StageController>.Instance.GameplayControllerRef.EndLevelUICleanup(OnUILoadEnd);
            }
            else
            {
                OnUILoadEnd();
            }

            base.Dismiss(onDismissEndCallback);
        }

        public void OnUILoadEnd()
        {
            SingletonMonoBase<MainController>.Instance._mainControllerFSM.SwitchState(MainController.MainControllerStates.DifficultySelect);
        }

        void OnFirstBackgroundSwitch(GeneralTimer timer)
        {
            // Reuses the same timer for the fade; OnBackgroundUpdate copies its Rate into _Ratio
            // each update.
            timer.Start(mainCreditFadeTime, OnFirstBackgroundEnd, OnBackgroundUpdate, null, null);
        }

        void OnFirstBackgroundEnd(GeneralTimer timer)
        {
            // Moves the pair one step on, so the next fade goes from mainCredit2 to scrollCredit.
            background.material.SetTexture("_FromTex", mainCredit2);
            background.material.SetTexture("_ToTex", scrollCredit);
            background.material.SetFloat("_Ratio", 0f);

            timer.Start(mainCreditTime, OnSecondBackgroundSwitch, null, null, null);
        }

        void OnSecondBackgroundSwitch(GeneralTimer timer)
        {
            // The scroll begins at the same moment as the fade into the scroll background.
            StartScroll();

            timer.Start(mainCreditFadeTime, OnSecondBackgroundEnd, OnBackgroundUpdate, null, null);
        }

        void OnSecondBackgroundEnd(GeneralTimer timer)
        {
            // Sets up the pair for the black fade that Update starts once every name has been
            // recycled.
            background.material.SetTexture("_FromTex", scrollCredit);
            background.material.SetTexture("_ToTex", black);
            background.material.SetFloat("_Ratio", 0f);
        }

        void OnBackgroundUpdate(GeneralTimer timer)
        {
            background.material.SetFloat("_Ratio", timer.Rate);
        }

        void OnBlackBackgroundUpdate(GeneralTimer timer)
        {
            background.material.SetFloat("_Ratio", timer.Rate);
        }

        void OnBlackBackgroundEnd(GeneralTimer timer)
        {
            // Fixes the ratio at 1, then opens the logo phase. The pointer is reset because it
            // kept climbing during the fade while GetNextCredit had nothing to spawn.
            background.material.SetFloat("_Ratio", 1f);

            isInLogoScroll = true;

            currentPointer = spawnY;
        }

        protected override void Update()
        {
            if (isScrollStarted)
            {
                // With mid 10, min 5 and max 20, a stick y of 0.5 gives 7.5 and a y of -0.5 gives
                // 15; Lerp clamps the stick value to 0..1.
                float value = UniInput.GetLStick(UniInput.currentControllerID).y;

                if (value > 0f)
                {
                    scrollSpeed = Mathf.Lerp(scrollSpeedMid, scrollSpeedMin, value);
                }
                else
                {
                    scrollSpeed = Mathf.Lerp(scrollSpeedMid, scrollSpeedMax, -value);
                }

                if (isInScroll)
                {
                    // After the last name, the pointer stays frozen until every text has been
                    // recycled. The flag is then cleared so the black fade starts only once.
                    if (readyToLogoScroll)
                    {
                        if (creditTextCount <= 0)
                        {
                        	readyToLogoScroll = false;

                        	mainTimer.Start(blackFadeTime, OnBlackBackgroundEnd, OnBlackBackgroundUpdate, null, null);
                        }
                    }
                    else
                    {
                        // Each crossing of spawnY spawns one item, whose gap pulls the pointer
                        // back down.
                        currentPointer += scrollSpeed * Time.deltaTime;

                        if (currentPointer >= spawnY)
                        {
                            GetNextCredit();
                        }
                    }
                }
                else
                {
                    // After the last logo, Quit runs once everything has been recycled; clearing
                    // isScrollStarted first stops this branch from running again.
                    if (creditTextCount <= 0)
                    {
                        isScrollStarted = false;

                        Quit();
                    }
                }
            }

            // Start quits at any point while the screen accepts input.
            if (!isInDismissProcess && !isLockControl && isControlActive)
            {
                if (GameInput.GetActionOn(InputActionType.Start))
                {
                    Quit();
                }
            }

            base.Update();
        }

        protected override void OnBack()
        {
        	Quit();
        }

        public void Quit()
        {
            // Stops the sequence wherever it is: the timer and the scroll flags are reset and the
            // speed is set to zero.
            mainTimer.Reset();

            isScrollStarted = false;
            isInScroll = false;

            scrollSpeed = 0f;

            RecyclePool pool;
            
            // The pool is looked up by the prefab's name, and every text still spawned is tweened
            // out; logo groups are not pool objects and are left as they are.
            if (RecycleManager.TryGetPool((textPrefab.name), out pool))
            {
                for (int i = 0; i < pool.spawnedObjects.Count; i++)
                {
                    pool.spawnedObjects[i].GetComponent<UICreditText>().TweenOut();
                }
            }

            SingletonBase<UIManagerGame>.Instance.HideUI(this);
        }

        /// <summary>
        /// Clears every phase flag, index and counter, so the scroll begins from the first credit
        /// entry.
        /// </summary>
        public void StartScroll()
        {
            isInScroll = true;
            isScrollStarted = true;

            isInNameScroll = true;

            readyToLogoScroll = false;

            isInLogoScroll = false;

            currentPointer = spawnY;

            creditListIndex = 0;

            creditNameIndex = 0;

            creditTextCount = 0;
        }

        void GetNextCredit()
        {
            // Spawns at most one name item per call. The logo block below cannot run in the same
            // call, because only OnBlackBackgroundEnd sets isInLogoScroll.
            if (isInNameScroll && creditListIndex < CreditsManager.credits.Count)
            {
                CreditsEntryData current = CreditsManager.credits[creditListIndex];
                CreditLineInfo lineInfo = GetLineInfo(current.value);

                switch (current.type)
                {
                    case CreditsLineType.Empty:
                        // Empty entries spawn nothing but still leave a gap of titleSize ×
                        // endSpace.
                        currentPointer -= (lineInfo.titleSize * lineInfo.endSpace);

                        creditListIndex++;

                        break;
                    case CreditsLineType.Single:
                        UICreditText singleItem = GetCreditObj();

                        singleItem.textMesh.text = current.textTitle;

                        if (current.value == 0)
                        {
                            singleItem.textMesh.color = nameColor;
                        }
                        else
                        {
                            singleItem.textMesh.color = singleColor;
                        }

                        singleItem.textMesh.characterSize = lineInfo.titleSize;

                        currentPointer -= (lineInfo.titleSize * lineInfo.endSpace);

                        creditListIndex++;

                        break;
                    case CreditsLineType.Double:
                        UICreditText doubleItem = GetCreditObj();

                        // A Double entry takes textNames.Length + 1 calls: the title first, then
                        // one name per call. With two names on row 2, the title leaves 7.5 × 10 =
                        // 75, each name 90, and the last name an extra 36.
                        if (creditNameIndex == 0)
                        {
                            doubleItem.textMesh.text = current.textTitle;
                            doubleItem.textMesh.color = titleColor;
                            doubleItem.textMesh.characterSize = lineInfo.titleSize;

                            currentPointer -= (lineInfo.titleSize * lineInfo.endSpace);

                            creditNameIndex++;

                            // An entry with no names ends right after its title.
                            if (creditNameIndex > current.textNames.Length)
                            {
                                creditListIndex++;

                                creditNameIndex = 0;
                            }
                        }
                        else if (creditNameIndex <= current.textNames.Length)
                        {
                            doubleItem.textMesh.text = current.textNames[creditNameIndex - 1];
                            doubleItem.textMesh.color = nameColor;
                            doubleItem.textMesh.characterSize = lineInfo.nameSize;

                            currentPointer -= (lineInfo.nameSize * lineInfo.endSpace);

                            creditNameIndex++;

                            if (creditNameIndex > current.textNames.Length)
                            {
                            	// Extra gap after the last name of a group, equal to 0.4 of a name
                            	// gap.
                            	currentPointer -= (lineInfo.nameSize * lineInfo.endSpace * 0.4f);

                                creditListIndex++;

                                creditNameIndex = 0;
                            }

                        }

                        break;
                }
                
                // End of the list: wait for the names to clear, and reuse creditListIndex for the
                // logos.
                if (creditListIndex >= CreditsManager.credits.Count)
                {
                    isInNameScroll = false;
                    readyToLogoScroll = true;

                    creditListIndex = 0;
                }
            }

            // One logo per call. Its endOffset plus the next logo's startOffset set the gap
            // between them, so the first logo's startOffset is never read.
            if (isInLogoScroll && creditListIndex < logos.Length)
            {
            	logos[creditListIndex].logoGroup.gameObject.SetActive(true);
            	logos[creditListIndex].logoGroup.transform.localPosition = new Vector3(0f, currentPointer, 0f);

            	logos[creditListIndex].logoGroup.Init();
            	logos[creditListIndex].logoGroup.TweenIn();

                creditTextCount++;

                currentPointer -= logos[creditListIndex].endOffset;

            	creditListIndex++;

            	if (creditListIndex < logos.Length)
            	{
                	currentPointer -= logos[creditListIndex].startOffset;
            	}
            	else
            	{
            		// After the last logo, spawning stops and Update waits for creditTextCount to
            		// reach zero before quitting.
            		isInLogoScroll = false;
            		isInScroll = false;
            	}

            }

        }

        /// <summary>
        /// Lowers the live count that gates the logo phase and the final Quit.
        /// </summary>
        public void OnCreditTextRecycle()
        {
            creditTextCount--;
        }

        UICreditText GetCreditObj()
        {
        	// Pooled objects are reused, so InitOnce and Init run and the screen reference is set
        	// on every spawn.
        	GameObject creditItemObj = RecycleManager.Spawn(textPrefab);

            creditItemObj.transform.parent = transform;
        	creditItemObj.transform.localPosition = new Vector3(0f, currentPointer, 0f);
        	creditItemObj.transform.localScale = Vector3.one;

            UICreditText result = creditItemObj.GetComponent<UICreditText>();
            result.InitOnce();
            result.Init();

            result.screen = this;

            result.TweenIn();

            creditTextCount++;

            return result;
        }

        /// <summary>
        /// Values up to infoArray.Length - 1 pick their own row; larger values fall back to row 0.
        /// </summary>
        CreditLineInfo GetLineInfo(int index)
        {
            if (index < infoArray.Length)
            {
                return infoArray[index];
            }
            else
            {
                return infoArray[0];
            }
        }
    }

    public class CreditLineInfo
    {
        public float titleSize;
        public float nameSize;
        public float endSpace;
    }

    /// <summary>
    /// Both offsets are subtracted from currentPointer: endOffset after this logo, and startOffset
    /// before it when it is not the first.
    /// </summary>
    [Serializable]
    public class LogoCredit
    {
    	public UICreditText logoGroup;
    	public float startOffset;
    	public float endOffset;
    }
}
