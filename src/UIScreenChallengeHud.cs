/*
 * Drives the challenge-mode in-game HUD: score and high score, lives, the combo counter, the
 * rising multiplier text, the digit-texture multiplier readout, the multiplier level blocks and a
 * glow that follows the bird and fish. InitOnce caches original transforms and per-renderer
 * materials and builds a multiplier-to-effect table. Init and Reset restore a fresh round, and
 * Init(ChapterData) must run before Update, because Update reads that chapter's high score.
 * Gameplay events arrive through the overridden responders: GainMultiplier sets _multiplierActive
 * for the length of the multiplier text animation, and while it is set GainCombo and
 * PlayEndDiscEffect skip their combo feedback.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor
{
	namespace Complementary
	{
		/// <summary>
		/// User interface for IngameController. Use SingletonBase UIScreenBase to control all UIWidgets and define screen behaviors.
		/// </summary>
		public class UIScreenChallengeHud : UIScreenHud
		{

			/// <summary>
			/// Life icons are emptied from index 0 upward as lives drop; see DecreaseLife.
			/// </summary>
			public UILifeGroupHelper[] lifeObjs;
			public TextMesh scoreText;
			public TextMesh highScoreText;
			public TextMesh comboText;
			public UITweenScale comboTextTweenScaleRef;
			public UITweenLocalPosition comboTextTweenLPRef;
			public Vector3 comboTextPunchScale;
			public Vector3 comboTextPositionPunchOffset;
			/// <summary>
			/// Captured once in InitOnce; combo punches start from and snap back to these values.
			/// </summary>
			private Vector3 _comboTextOriginalScale;
			private Vector3 _comboTextOriginalLocalPosition;
			public AnimatedTexture ComboAnimationEffect;
			public AnimatedTexture ComboAnimationEffectCircle;
			public MultiplierEffectWrapper MultiplierWrapper;
			public GameObject MultiplierTextGB;
			public UITweenScale multiplierTextTweenScaleRef;
			public UITweenAlpha multiplierTextTweenAlphaRef;
			public UITweenLocalPosition multiplierTextLocalPositionRef;
			public UIUnlockablePopHelper unlockablePopHelper;
			/// <summary>
			/// Captured in InitOnce; deactivateMultiplierText restores the multiplier text to these
			/// after each rise-and-shrink cycle.
			/// </summary>
			private Vector3 _multiplierTextOriginalScale;
			private Vector3 _multiplierTextOriginalLocalPosition;
			public Vector3 MultiplierPositionOffset;
			public float MultiplierScaleTarget;
			/// <summary>
			/// Fires one second after the multiplier text appears and starts its shrink-out.
			/// </summary>
			GeneralTimer MultiplierTextStartDeathTimer;
			/// <summary>
			/// True from doMultiplierTextMoveUp until deactivateMultiplierText; while true, combo
			/// feedback is suppressed.
			/// </summary>
			bool _multiplierActive;

			public TextMesh multiplierScoreGroupText;
			public UITweenScale multiplierScoreGroupTextTweenScaleRef;
			public UITweenLocalPosition ScoreTextTweenScaleRef;

			public TextMesh ComboTitleText;
			public UITweenScale ComboTitleTextScaleRef;
			Vector3 _comboTitleTextOriginalScale;
			public float ComboTitleTextPunchScaleMultiplier;


			public Renderer scoreBgRend;
			public Texture2D[] scoreBgTexs;
			private ChapterData chapterData;
			private int highScore;
			private int score;

			public MultiplierEffectType[] EffectTypeObj;
			/// <summary>
			/// Keyed by multiplier value and looked up with the exact RoundedMultiplier in
			/// playMultiplierEffect, so a float key only matches an identical value.
			/// </summary>
			private Dictionary<float, MultiplierEffectType> MultiplierToEffect;

			public GameObject fishGlow, birdGlow;
			/// <summary>
			/// Set by ActivateFishBirdGlow; updateGlowBirdFish only repositions the glows while
			/// this is true.
			/// </summary>
			bool _glowActivated = false;
			public UITweenAlpha GlowRef;
			public float GlowTarget;

			
			public Texture[] MultiplierNumberTextures;
			public Renderer CrossSlot;
			public Texture CrossTexture;
			private Material _firstNumberMaterialSlot;
			private Material _secondNumberMaterialSlot;
			private Material _firstSingleNumberMaterialSlot;
			/// <summary>
			/// True when the multiplier has two digits; it selects the tens and units slots over
			/// the single slot.
			/// </summary>
			private bool _useSecondMat;
			/// <summary>
			/// Life count already shown on lifeObjs; DecreaseLife compares it with
			/// StatusManager.Lives to find which icons to empty.
			/// </summary>
			private int localLife;

			public Renderer MultiplierFirstSlot;
			public Renderer MultiplierSecondSlot;
			public Renderer MultiplierSingleSlot;
			public Renderer CrossSingleSlot;

			public GameObject[] multiplierBlocks;

			public Texture2D[] multiplierBgTexs;
			public Renderer multiplierBgRend;

			public UITweenLocalPosition multiplierTweenLocPos;
			public Vector3 multiplierPunchOrigin;
			public Vector3 multiplierPunchMax;

			public override void InitOnce()
			{
				// Guarded so the original transforms and the material instances are captured only
				// on the first call, before any tween has moved the objects.
				if(!isInitOnceDone)
				{
					_comboTextOriginalScale = comboText.gameObject.transform.localScale;
					_comboTextOriginalLocalPosition = comboText.gameObject.transform.localPosition;

					_multiplierTextOriginalScale = MultiplierTextGB.transform.localScale;
					_multiplierTextOriginalLocalPosition = MultiplierTextGB.transform.localPosition;

					_comboTitleTextOriginalScale = ComboTitleText.gameObject.transform.localScale;
					ComboTitleText.gameObject.SetActive(false);

					MultiplierToEffect=new Dictionary<float, MultiplierEffectType>();
					// The wrapper is set up from the same effect types that the dictionary is
					// built from next.
					MultiplierWrapper.InitialSetup(EffectTypeObj);

					initializeMultiplierDictionary();
					
					MultiplierTextStartDeathTimer=new GeneralTimer();
					_multiplierActive=false;

					// In Unity, reading Renderer.material creates a per-renderer material
					// instance. These instances are kept so digit textures can be swapped per
					// slot, and OnDestroy destroys them.
					CrossSlot.material.mainTexture=CrossTexture;
					_firstNumberMaterialSlot=MultiplierFirstSlot.material;
					_secondNumberMaterialSlot=MultiplierSecondSlot.material;
					_firstSingleNumberMaterialSlot=MultiplierSingleSlot.material;
				}
				base.InitOnce();
			}

			public override void Init()
			{
				// Restores all lives and zeroes the cached scores, so Update rewrites the texts
				// once the real values differ. It also drops the multiplier display back to level
				// 0.
				ResetLife();
				highScore = 0;
				score = 0;
				highScoreText.text="0";
				scoreText.text = "0";

				updateMultiplierScoreGroupText();
				DeactivateFishBirdGlow();

				SetMultiplierLevel(0);
				unlockablePopHelper.Init();
				
				base.Init();
			}

			/// <summary>
			/// Maps every MultiplierTarget value of every effect type to that type. When two types
			/// list the same value, the one earlier in EffectTypeObj keeps it, because later
			/// duplicates are skipped.
			/// </summary>
			void initializeMultiplierDictionary()
			{
				for(int i=0;i<EffectTypeObj.GetLength(0);i++)
				{
					for(int j=0;j<EffectTypeObj[i].MultiplierTarget.GetLength(0);j++)
					{
						if(!MultiplierToEffect.ContainsKey(EffectTypeObj[i].MultiplierTarget[j]))
						{
							MultiplierToEffect.Add(EffectTypeObj[i].MultiplierTarget[j],EffectTypeObj[i]);
						}
					}
				}
			}

			MultiplierEffectType getNextMultiplierEffectsDict()
			{
				foreach(KeyValuePair<float, MultiplierEffectType> k in MultiplierToEffect)
				{
					if(k.Key>ScoreManager.Instance.RoundedMultiplier)
					{
						return k.Value;
					}
				}

				return null;
			}

			/// <summary>
			/// Shows the multiplier as digit textures. Values above 9 use a tens slot and a units
			/// slot with the two-digit cross; lower values use one digit slot and its own cross.
			/// Example: 12 gives tens FloorToInt(1.2) = 1 and units 12 % 10 = 2; 7 sets the single
			/// slot to texture 7.
			/// </summary>
			private void setMultiplierTexture(float number)
			{
				if(number>9)
				{
					_useSecondMat=true;
				}
				else
				{
					_useSecondMat=false;
				}

				if(_useSecondMat)
				{
					CrossSlot.gameObject.SetActive(true);
					CrossSingleSlot.gameObject.SetActive(false);
					MultiplierSingleSlot.gameObject.SetActive(false);

					// tens is used directly as an index into MultiplierNumberTextures.
					int tens=(Mathf.FloorToInt(number/10));
					MultiplierFirstSlot.gameObject.SetActive(true);
					setMaterialTexture(_firstNumberMaterialSlot,tens);

					// The int cast binds before %, so a fractional value like 12.5 becomes 12 and
					// yields units 2.
					int digit=(int) number %10;
					MultiplierSecondSlot.gameObject.SetActive(true);
					setMaterialTexture(_secondNumberMaterialSlot,digit);
				}
				else
				{
					MultiplierSecondSlot.gameObject.SetActive(false);
					MultiplierFirstSlot.gameObject.SetActive(false);
					
					MultiplierSingleSlot.gameObject.SetActive(true);
					CrossSlot.gameObject.SetActive(false);
					CrossSingleSlot.gameObject.SetActive(true);
					setMaterialTexture(_firstSingleNumberMaterialSlot,(int) number);
				}
			}

			/// <summary>
			/// Shows the multiplier level: the background texture at index level, with only the
			/// first level blocks active. For example, level 2 turns on blocks 0 and 1. level must
			/// be a valid index into multiplierBgTexs.
			/// </summary>
			public override void SetMultiplierLevel(int level)
			{
				multiplierBgRend.material.mainTexture=multiplierBgTexs[level];

				for(int i=0;i<multiplierBlocks.Length;i++)
				{
					multiplierBlocks[i].SetActive(i < level);
				}

				// At level 5 every life icon switches to its invincible tween; any other level
				// returns them to normal.
				if(level == 5)
				{
					for(int i=0;i<lifeObjs.Length;i++)
					{
						lifeObjs[i].TweenInvincible();
					}
				}
				else
				{
					for(int i=0;i<lifeObjs.Length;i++)
					{
						lifeObjs[i].TweenNormal();
					}
				}
			}

			public override void UnlockablePopup()
			{
				unlockablePopHelper.Pop(MultiplierWrapper.TimeToPlay);
			}

			private void setMaterialTexture(Material matRef,int numberToSet)
			{
				matRef.mainTexture=MultiplierNumberTextures[numberToSet];
			}

			/// <summary>
			/// Moves the multiplier effect wrapper under an external parent at the given offset and
			/// scale and initializes it. It then hides the wrapper and the multiplier text until a
			/// multiplier is gained.
			/// </summary>
			public override void InitializeEvolutionAnimation (GameObject parent, Vector3 offset, Vector3 localScale)
			{
				MultiplierWrapper.transform.parent = parent.transform;
				MultiplierWrapper.transform.localPosition = offset;
				MultiplierWrapper.transform.localScale = localScale;
				MultiplierWrapper.Initialize();

				MultiplierWrapper.gameObject.SetActive(false);
				MultiplierTextGB.gameObject.SetActive(false);

				base.InitializeEvolutionAnimation (parent, offset, localScale);
			}


			public override void Cleanup()
			{
				if(MultiplierWrapper!=null)
				{
					// Reparents the wrapper under this screen again, undoing
					// InitializeEvolutionAnimation, so it no longer follows the external parent.
					MultiplierWrapper.transform.parent=this.transform;
				}

				cleanupMultiplierText();
				base.Cleanup();
			}

			public void Init(ChapterData chapterData)
			{
				this.chapterData = chapterData;
				// The chapter's sortOrder picks the score background, so scoreBgTexs needs an
				// entry for each chapter order. This chapterData is also where Update reads the
				// high score from.
				scoreBgRend.material.mainTexture = scoreBgTexs[chapterData.sortOrder];
			}

			public void Reset()
			{
				// Clears the combo and multiplier visuals between attempts; the score texts are
				// left to Update, which follows StatusManager.
				ResetLife();
				updateMultiplierScoreGroupText();
				comboText.gameObject.SetActive(false);
				ComboTitleText.gameObject.SetActive(false);
				MultiplierTextGB.SetActive(false);
				MultiplierWrapper.StopSequence();
				MultiplierWrapper.gameObject.SetActive(false);

				DeactivateFishBirdGlow();
			}

			/// <summary>
			/// Shows the ×N label, its punch and the digit textures only when the rounded
			/// multiplier is above the base multiplier. At or below the base, the label is hidden
			/// and the digit slots keep their last textures.
			/// </summary>
			private void updateMultiplierScoreGroupText()
			{
				if(ScoreManager.Instance.RoundedMultiplier>ScoreManager.Instance.BaseMultiplier)//Base Multiplier check
				{
					if(!multiplierScoreGroupText.gameObject.activeSelf)
					{
						multiplierScoreGroupText.gameObject.SetActive(true);
					}
					multiplierScoreGroupText.text="×"+ScoreManager.Instance.RoundedMultiplier.ToString();

					multiplierTweenLocPos.Punch(multiplierPunchOrigin,multiplierPunchMax,0.3f,0.4f,TweenType.QuadOut,TweenType.Linear);
					setMultiplierTexture(ScoreManager.Instance.RoundedMultiplier);
				}
				else
				{
					if(multiplierScoreGroupText.gameObject.activeSelf)
					{
						multiplierScoreGroupText.gameObject.SetActive(false);
					}
				}
			}

			public override void ActivateFishBirdGlow ()
			{
				_glowActivated = true;
				GlowRef.gameObject.SetActive(true);
				GlowRef.Tween(GlowTarget, 0.5f, TweenType.QuadIn);
				base.ActivateFishBirdGlow ();
			}
			public override void DeactivateFishBirdGlow ()
			{
				// Returns early when the glow is already off, so the base handler runs only on an
				// actual deactivation.
				if(!GlowRef.gameObject.activeSelf)
				{
					return;
				}
				GlowRef.Tween(0f, 0.01f, TweenType.Linear);
				GlowRef.gameObject.SetActive(false);
				_glowActivated = false;
				base.DeactivateFishBirdGlow ();
			}
			private void updateGlowBirdFish()
			{
				if(!_glowActivated)
				{
					return;
				}

				GameObject Bird = ChallengeModeController.Instance.GetBirdRef();
				GameObject Fish = ChallengeModeController.Instance.GetFishRef();

				if(Bird != null)
				{
					// Projects the bird's world position to screen space with the gameplay camera,
					// then back into world space with the 2D UI camera, so the glow sits over the
					// bird on the UI layer. A null bird or fish leaves its glow where it was.
					Vector3 screenPos = UIManagerGame.Instance.GetUICamara(UIType.UI2D).ScreenToWorldPoint(ChallengeModeController.Instance.GetGameplayCamera().WorldToScreenPoint(Bird.transform.position));
					birdGlow.gameObject.transform.position = screenPos;
				}
				if(Fish != null)
				{
					Vector3 screenPos = UIManagerGame.Instance.GetUICamara(UIType.UI2D).ScreenToWorldPoint(ChallengeModeController.Instance.GetGameplayCamera().WorldToScreenPoint(Fish.transform.position));
					fishGlow.gameObject.transform.position = screenPos;
				}
			}

			protected override void Update()
			{
				// Polled every frame, but the text is reassigned only when the value changes.
				// Needs chapterData set by Init(ChapterData).
				int tempHighScore = StatusManager.GetHighScore(chapterData.name);
				if(tempHighScore != highScore)
				{
					highScore = tempHighScore;
					highScoreText.text = highScore.ToString();
				}

				// Score is truncated to int before the comparison, so fractional gains show only
				// once they cross a whole number.
				int tempScore = (int)StatusManager.Score;
				if(tempScore != score)
				{
					score = tempScore;
					scoreText.text = score.ToString();
				}

				updateGlowBirdFish();

				base.Update();
			}

			protected override void OnDestroy()
			{
				// Destroys the material instances created by reading Renderer.material, including
				// the cached digit slot materials, before the references are dropped.
				DestroyImmediate(scoreBgRend.material);

				DestroyImmediate(_firstNumberMaterialSlot);
				DestroyImmediate(_secondNumberMaterialSlot);
				DestroyImmediate(_firstSingleNumberMaterialSlot);
				DestroyImmediate(multiplierBgRend.material);
				
				MultiplierWrapper.TextureRef=null;
				MultiplierWrapper=null;
				scoreBgTexs = null;
				MultiplierNumberTextures=null;
				lifeObjs=null;

				ComboAnimationEffect=null;
				ComboAnimationEffectCircle=null;
				CrossTexture=null;
				CrossSingleSlot=null;

				MultiplierTextGB.SetActive(false);
				MultiplierTextGB=null;

				scoreText=null;
				highScoreText=null;
				comboText=null;
				ComboTitleText=null;

				fishGlow=null;
				birdGlow=null;
				GlowRef=null;

				MultiplierTextStartDeathTimer.Reset();
				MultiplierTextStartDeathTimer=null;

				scoreBgTexs=null;
				multiplierBgTexs=null;

				base.OnDestroy();
			}

			private void cleanupMultiplierText()
			{
				multiplierTextLocalPositionRef.StopTween();
				multiplierTextTweenScaleRef.StopTween();
			}

			public void ResetLife()
			{
				// Every icon returns to full, and localLife matches their count.
				localLife = lifeObjs.Length;
				for(int i=0;i<lifeObjs.Length;i++)
				{
					lifeObjs[i].Init();
				}
			}
			public override void DecreaseLife ()
			{
				// Acts only when lives have dropped below what is shown. Icons from Length -
				// localLife up to Length - Lives are emptied. Example: 3 icons, localLife 3 and
				// Lives 1 empty indices 0 and 1; a later drop to 0 empties index 2.
				if(StatusManager.Lives<localLife)
				{
					for(int i=lifeObjs.Length-localLife;i<lifeObjs.Length-StatusManager.Lives;i++)
					{
						lifeObjs[i].TweenEmpty();
					}
					localLife=StatusManager.Lives;
				}
			}

			protected override void OnBack()
			{
				OnPause();
			}

			#region Ingame Event Responders
			public override void GainCombo(bool doDance=true)
			{
				// While the multiplier text is animating, the counter and its effect stay as they
				// are; the base handler still runs.
				if(!_multiplierActive)
				{
					updateComboText(doDance);
					ComboAnimationEffect.Stop("FeedBackAnimation");
					ComboAnimationEffect.Play("FeedBackAnimation");
				}
				base.GainCombo ();
			}
			private void updateComboText(bool doDance=true)
			{
				if(!comboText.gameObject.activeSelf)
				{
					comboText.gameObject.SetActive(true);
				}

				if(!ComboTitleText.gameObject.activeSelf)
				{
					ComboTitleText.gameObject.SetActive(true);
				}

				comboText.text = ScoreManager.Instance.OverallCombo.ToString();

				if(doDance)
				{
					// Stops the running punch and snaps back to the cached origin first, so rapid
					// combos don't stack offsets.
					comboTextTweenLPRef.StopTween();
					comboText.transform.localPosition=_comboTextOriginalLocalPosition;
					comboTextTweenLPRef.Punch(_comboTextOriginalLocalPosition,_comboTextOriginalLocalPosition+comboTextPositionPunchOffset,.1f,0.2f,TweenType.QuadOut,TweenType.QuadIn);

					ComboTitleTextScaleRef.StopTween();
					ComboTitleText.transform.localScale=_comboTitleTextOriginalScale;
					ComboTitleTextScaleRef.Punch(_comboTitleTextOriginalScale,_comboTitleTextOriginalScale*ComboTitleTextPunchScaleMultiplier,_comboTitleTextOriginalScale*ComboTitleTextPunchScaleMultiplier,0.2f,0.4f,TweenType.QuadOut,TweenType.QuadOut);
				}
			}

			public override void GainMultiplier(int modelLevel)
			{
				// Order: the ×N label and digits update first, then the effect sequence for this
				// multiplier plays, then the multiplier text starts rising, which also hides the
				// combo counter.
				updateMultiplierScoreGroupText();
				playMultiplierEffect(modelLevel);
				doMultiplierTextMoveUp();
				if(comboText.gameObject.activeSelf)
				{
					comboTextTweenScaleRef.Punch(_comboTextOriginalScale,comboTextPunchScale,.1f,.4f,TweenType.QuadOut,TweenType.QuadIn);
				}
				base.GainMultiplier (modelLevel);
			}

			private void doMultiplierTextMoveUp()
			{
				// Starts the multiplier text cycle. The text rises by MultiplierPositionOffset
				// over 1.5 s while it grows from zero to MultiplierScaleTarget times its original
				// scale over 0.5 s. After 1 s the timer begins the shrink-out.
				_multiplierActive=true;

				ComboAnimationEffect.Stop("FeedBackAnimation");
				ComboAnimationEffectCircle.Stop("FeedBackAnimation");

				comboText.gameObject.SetActive(false);
				ComboTitleText.gameObject.SetActive(false);
				MultiplierTextGB.SetActive(true);

				// Starts from zero so the scale tween grows it in.
				MultiplierTextGB.transform.localScale=Vector3.zero;

				multiplierTextLocalPositionRef.Tween(_multiplierTextOriginalLocalPosition+MultiplierPositionOffset,1.5f,TweenType.QuadIn);
				multiplierTextTweenScaleRef.Tween(_multiplierTextOriginalScale*MultiplierScaleTarget,.5f,TweenType.QuadIn);

				MultiplierTextStartDeathTimer.Start(1,startMultiplierTextDeath);
			}

			private void startMultiplierTextDeath(GeneralTimer obj)
			{
				Vector3 newScale=MultiplierTextGB.transform.localScale;
				// Squashes only the x scale to 0 over 0.5 s, keeping y and z;
				// deactivateMultiplierText runs when the tween ends.
				multiplierTextTweenScaleRef.Tween(new Vector3(0,newScale.y,newScale.z),.5f,TweenType.QuadIn,deactivateMultiplierText);
			}

			/// <summary>
			/// Ends the cycle: hides the text, stops the position tween, restores the cached scale
			/// and position, and clears _multiplierActive so combo feedback resumes.
			/// </summary>
			private void deactivateMultiplierText(UITweenBase obj)
			{
				MultiplierTextGB.SetActive(false);
				multiplierTextLocalPositionRef.StopTween();
				MultiplierTextGB.transform.localScale=_multiplierTextOriginalScale;
				MultiplierTextGB.transform.localPosition=_multiplierTextOriginalLocalPosition;

				_multiplierActive=false;
			}
			
			private void playMultiplierEffect(int modelLevel)
			{
				float multiplier=ScoreManager.Instance.RoundedMultiplier;
				// Only multipliers present as keys in MultiplierToEffect play an effect. The
				// running sequence is stopped first, so the new one starts from its beginning.
				if(MultiplierToEffect.ContainsKey(multiplier))
				{
					MultiplierWrapper.gameObject.SetActive(true);
					MultiplierWrapper.StopSequence();
					MultiplierWrapper.StartSequence(MultiplierToEffect[multiplier], modelLevel);
				}
			}

			public override void UpdateMultiplierTint (Color tintColor)
			{
				base.UpdateMultiplierTint (tintColor);
			}

			public override void PlayEndDiscEffect ()
			{
				// The end-disc feedback is skipped while the multiplier text animation runs.
				if(!_multiplierActive)
				{
					ComboAnimationEffect.Stop("FeedBackAnimation");
					ComboAnimationEffect.Play("FeedBackAnimationEnd");

					ComboAnimationEffectCircle.Stop("FeedBackAnimation");
					ComboAnimationEffectCircle.Play("FeedBackAnimation");
				}
				base.PlayEndDiscEffect ();
			}

			void OnMultiplierPunchEnd(UITweenBase tweenObj)
			{
				MultiplierTextGB.SetActive(false);
			}

			public override void ComboBreak()
			{
				// A broken combo hides the counter and refreshes the multiplier label, which hides
				// the label if the multiplier has fallen to the base.
				comboText.gameObject.SetActive(false);
				ComboTitleText.gameObject.SetActive(false);
				updateMultiplierScoreGroupText();

				base.ComboBreak ();
			}
			#endregion

			#region OnClick Responders
			public void OnPause()
			{
				MainController.Instance.PauseGameplay();
			}
			#endregion
		}
	}
}
