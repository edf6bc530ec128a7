/*
 * End screen for challenge mode with two panels, a normal score panel and a leaderboard panel,
 * switched by controller buttons in Update. showNormalScreen and showLeaderBoard keep inNormal,
 * the two root objects and _currentState in step, and Init always opens on the normal panel.
 * InitOnce and ClearTable stack the rank text rows vertically, and the setters write the title,
 * score, high score and background texture.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenChallengeMode : UIScreen
    {
    	
		public enum ChallengeModeEndUIStatus{
			Normal,
			LeaderBoard,
		};
		
		public enum LeaderBoardRequestStatus{
			Requested,
			Done,
		};
		
		private ChallengeModeEndUIStatus _currentState;

		private LeaderBoardRequestStatus _currentLeaderBoardStatus = LeaderBoardRequestStatus.Done;
		
		public int rows;
		public int columns;
		public TextMesh[] rankDets;
		public TextMesh title;
		public float SpaceBetweenLines;
		public GameObject LeaderBoardRoot;
		public GameObject NormalRoot;
		public TextMesh Score;
		public TextMesh HighScore;
		public Renderer BackGroundMat;
		public Texture[] BackGroundTextures;
		private bool inNormal;
   		
		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				// rows is overwritten with the array length, so any inspector value is ignored.
				rows = rankDets.GetLength(0);
				for(int i=0;i<rows;++i)
				{
					// Row 0 keeps its scene position, and each later row copies the previous row's
					// x and z and sits SpaceBetweenLines lower. For example, row 0 at y 0 with a
					// spacing of 0.5 puts row 2 at y -1. Each label is reset to its zero-based
					// index.
					if(i!=0)
					rankDets[i].transform.localPosition = new Vector3(rankDets[i-1].transform.localPosition.x,rankDets[i-1].transform.localPosition.y - SpaceBetweenLines,rankDets[i-1].transform.localPosition.z);
					rankDets[i].text = i.ToString();
				}
			}
			base.InitOnce();
		}
		
		public void SetStatusRequested(string chapterName){
			title.text = chapterName + " Updating Status " ;
		}
		
		private void showLeaderBoard(){
			inNormal= false;
			LeaderBoardRoot.SetActive(true);
			NormalRoot.SetActive(false);
			_currentState = ChallengeModeEndUIStatus.LeaderBoard;
		}
		
		private void showNormalScreen(){
			inNormal= true;
			LeaderBoardRoot.SetActive(false);
			NormalRoot.SetActive(true);
			_currentState = ChallengeModeEndUIStatus.Normal;
		
		}
		
		public ChallengeModeEndUIStatus GetCurrentUIStatus(){
			return _currentState;
		}
		
		public void SetStatusDone(string chapterName){
			title.text = chapterName ;
		}
		
		public void SetScoreUI(int score){
			Score.text = "Score : " + score.ToString();
		}
		
		public void SetHighScoreUI(int highScore){
			HighScore.text = "High : " + highScore.ToString();
		}
		
		public void SetBackGroundTexture(string id){
			switch(id){
				case "Water" : 
					// Writes sharedMaterial, so every renderer using that material shows the new
					// texture. An id outside the five cases leaves the texture unchanged.
					BackGroundMat.sharedMaterial.mainTexture = BackGroundTextures[0];
					break;
				case "Fire" : 
					BackGroundMat.sharedMaterial.mainTexture = BackGroundTextures[1];
					break;
				case "Earth" : 
					BackGroundMat.sharedMaterial.mainTexture = BackGroundTextures[2];
					break;
				case "Wood" : 
					BackGroundMat.sharedMaterial.mainTexture = BackGroundTextures[3];
					break;
				case "Metal" : 
					BackGroundMat.sharedMaterial.mainTexture = BackGroundTextures[4];
					break;
			}
		}
		
		public void ClearTable(){
			rows = rankDets.GetLength(0);
			// Repeats the InitOnce layout, and because row 0 never moves, the positions come out
			// the same on every call.
			for(int i=0;i<rows;++i)
			{
				if(i!=0)
					rankDets[i].transform.localPosition = new Vector3(rankDets[i-1].transform.localPosition.x,rankDets[i-1].transform.localPosition.y - SpaceBetweenLines,rankDets[i-1].transform.localPosition.z);
				
				rankDets[i].text = i.ToString();
			}
		}
		
        public override void Init()
        {
            showNormalScreen();
            // init
            base.Init();
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        protected override void Update()
        {
            // inNormal gates each button, so Triangle only opens the leaderboard from the normal
            // panel and Circle only returns from it.
            if (UniInput.GetButton(UniButtonCode.Triangle) && inNormal)
            {            
				showLeaderBoard();
			}
			
			if (UniInput.GetButton(UniButtonCode.Circle) && !inNormal)
            {            
				showNormalScreen();
			}

            base.Update();
        }
    }

} // namespace TelmeLor
