using UnityEngine;
using System;

namespace TelmeLor.Complementary
{
    /// <summary>
    /// HUD base: every gameplay event hook is empty, so gameplay can call them on any HUD and
    /// derived HUDs override only the ones they show.
    /// </summary>
    public class UIScreenHud : UIScreen
    {
        public GameObject baseObj;

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {

            }

            base.InitOnce();
        }

        /// <summary>
        /// Default ignores the event and never calls onAbsorbEnd; an override that needs it to run
        /// must call it.
        /// </summary>
        public virtual void GainDragonCollectible(SectorType type, Vector3 screenPos, int trailMutiplier, Action onAbsorbEnd)
        {
            //do nothing
        }

        public virtual void GainFishBird()
        {
            //do nothing
        }

        /// <summary>
        /// Same as above: onAbsorbEnd is not called here.
        /// </summary>
        public virtual void GainCollectible(SectorType type, Vector3 screenPos, int trailMutiplier, Action onAbsorbEnd)
        {
            //do nothing
        }

        public virtual void LoseCollectible(SectorType type)
        {
            //do nothing
        }

        public virtual void SetInjury(bool isInjured, SectorType type)
        {
            //do nothing
        }

        public virtual void GainCombo()
        {
            //do nothing
        }

        public virtual void GainCombo(bool controlBool)
        {
            //do nothing
        }

        public virtual void GainMultiplier(int modelLevel)
        {
            //do nothing
        }

        public virtual void ActivateFishBirdGlow()
        {
            //do nothing
        }

        public virtual void DeactivateFishBirdGlow()
        {
            //do nothing
        }

        public virtual void ComboBreak()
        {
            //do nothing
        }

        public virtual void PlayEndDiscEffect()
        {
            // do nothing
        }

        public virtual void InitializeEvolutionAnimation(GameObject parent, Vector3 offset, Vector3 localScale)
        {
            //leave empty, for optional derived class to override
        }

        public virtual void UpdateMultiplierTint(Color tintColor)
        {
            //do nothing
        }

        public virtual void SetMultiplierLevel(int level)
        {
            // do nothing
        }

        public virtual void DecreaseLife()
        {
            // do nothing
        }

        public virtual void GenerateStarTrials()
        {
            //do nothing
        }

        public virtual void InitDragon()
        {
            //do nothing
        }

        public virtual void TriggerPaint(bool isStart)
        {
            //do nothing
        }

        public virtual void SetPaintState(bool isInPaint)
        {
            // do nothing
        }

        public virtual void ShowBoostIndicator()
        {
            // do nothing
        }

        public virtual void HideBoostIndicator()
        {
            // do nothing
        }

        public virtual void LiftBar()
        {
            // do nothing
        }

        public virtual void UnlockablePopup()
        {
            // do nothing
        }

        protected override void Update()
        {
            base.Update();
        }
    }
}
