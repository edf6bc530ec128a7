/*
 * Loads chapter configurations through the base dictionary storage and adds a second index that
 * groups them by chapterType. JsonNodeToData and DataToJsonNode convert a whole chapter and hand
 * nested blocks and curves to their own JSON methods. Enums travel as their names, and several
 * keys fall back to fixed defaults when absent. GetChaptersByType only returns data after Load has
 * run, because the grouping is built there and nowhere else.
 */
using System;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class ChapterDataStorage:GameDataDictionaryStorage<ChapterData>
	{
        /// <summary>
        /// Load builds this from dataDictionary. It holds the same ChapterData objects, not copies,
        /// so a change made through either view shows in the other.
        /// </summary>
        private Dictionary<ChapterType, List<ChapterData>> _chapterDataDic = new Dictionary<ChapterType, List<ChapterData>>();
        public ChapterDataStorage(string dataName):base(dataName)
		{
			
		}

        /// <summary>
        /// Returns null, not an empty list, when no loaded chapter has this type or Load has not
        /// run. Otherwise it returns the stored list itself, so adding to or removing from it
        /// changes the grouping.
        /// </summary>
        public List<ChapterData> GetChaptersByType(ChapterType type)
        {
            List<ChapterData> chapter = null;
            _chapterDataDic.TryGetValue(type, out chapter);
            return chapter;
        }

        /// <summary>
        /// Rebuilds the grouping in a fresh dictionary on every call, even when base.Load returns
        /// false, and passes the base result through unchanged.
        /// </summary>
        public override bool Load()
        {
            bool flag = base.Load();
            _chapterDataDic = new Dictionary<ChapterType, List<ChapterData>>();
            // Each list follows the enumeration order of dataDictionary and is not sorted by
            // sortOrder, so callers that need display order must sort it themselves.
            foreach (ChapterData data in dataDictionary.Values)
            {
                if (!_chapterDataDic.ContainsKey(data.chapterType))
                {
                    _chapterDataDic[data.chapterType] = new List<ChapterData>();
                }
                _chapterDataDic[data.chapterType].Add(data);
            }

            return flag;
        }

		/// <summary>
		/// DataToJsonNode...具体结构的含义....请查阅相应的Json文件的格式
		/// </summary>
		/// <returns>The to json node.</returns>
		/// <param name="data">Data.</param>
		public override JSONNode DataToJsonNode(ChapterData data)
		{
			// chapterType is written as its enum name, which JsonNodeToData parses back with
			// Enum.Parse.
			JSONClass pJSONClass=new JSONClass();
			pJSONClass["name"]=data.name;

			// Blocks are stored as arrays in list order, and JsonNodeToData reads them back in
			// that same order.
			JSONArray pStageArray=new JSONArray();
			for(int i=0;i<data.stages.Count;i++)
			{
				pStageArray[i]=data.stages[i].DataToJson();
			}
			pJSONClass["stages"]=pStageArray;

			JSONArray pCollectibleArray=new JSONArray();
			for(int i=0;i<data.collectibles.Count;i++)
			{
				pCollectibleArray[i]=data.collectibles[i].DataToJson();
			}
			pJSONClass["collectibles"]=pCollectibleArray;

			JSONArray pPhaseArray=new JSONArray();
			for(int i=0;i<data.phases.Count;i++)
			{
				pPhaseArray[i]=data.phases[i].DataToJson();
			}
			pJSONClass["phases"]=pPhaseArray;
		
			//其他数据
			pJSONClass["chapterType"]=data.chapterType.ToString();
			pJSONClass["sortOrder"].AsInt=data.sortOrder;
			pJSONClass["displayName"]=data.displayName;
            pJSONClass["unlockScore"].AsInt = data.unlockScore;
			pJSONClass["unlockChapterName"]=data.unlockChapterName;
			pJSONClass["startPhase"].AsInt=data.startPhase;        
			pJSONClass["genDist"].AsFloat=data.genDist;
			pJSONClass["maxCollectibleNum"].AsInt=data.maxCollectibleNum;
			pJSONClass["maxComboNum"].AsInt=data.maxComboNum;
			pJSONClass["loseCollectibleRate"].AsFloat=data.loseCollectibleRate;
			pJSONClass["collectibleFrequency"].AsInt=data.collectibleFrequency;
			pJSONClass["generationWaitTime"].AsFloat=data.generationWaitTime;
			pJSONClass["playerStorySpeed"].AsFloat=data.playerStorySpeed;
			pJSONClass["playerNormalSpeed"].AsFloat=data.playerNormalSpeed;
			pJSONClass["playerStarSpeed"].AsFloat=data.playerStarSpeed;
			pJSONClass["fishBirdTrackSpeed"].AsFloat=data.fishBirdTrackSpeed;
			pJSONClass["fishBirdTrackSpeedSlow"].AsFloat=data.fishBirdTrackSpeedSlow;
			// Each curve is nested under its key in BrokenLine2DFunction's own JSON form.
			pJSONClass["speedCurveNormal"]=data.speedCurveNormal.DataToJson();
			pJSONClass["speedCurveStar"]=data.speedCurveStar.DataToJson();
			pJSONClass["generationTimeCurve"]=data.generationTimeCurve.DataToJson();
			pJSONClass["invincibleTime"].AsFloat=data.invincibleTime;
			pJSONClass["breathTime"].AsFloat=data.breathTime;
			pJSONClass["dragonTrackID"]=data.dragonTrackID;
			pJSONClass["dragonTrackID_vita"]=data.dragonTrackID_vita;
			pJSONClass["tunnelID"]=data.tunnelID;
			pJSONClass["trailStorySpeed"].AsFloat = data.trailStorySpeed;
			pJSONClass["trailNormalSpeed"].AsFloat = data.trailNormalSpeed;
			pJSONClass["trailStarSpeed"].AsFloat = data.trailStarSpeed;
            //下面为新增数据
            pJSONClass["dragonMaxSpeed"].AsFloat = data.dragonMaxSpeed;
            pJSONClass["dragonTurnLRDecceleration"].AsFloat = data.dragonTurnLRDecceleration;
            pJSONClass["cameraMaxAccel"].AsFloat = data.cameraMaxAccel;
            pJSONClass["dragonPaintSpeed"].AsFloat = data.dragonPaintSpeed;
            pJSONClass["tunnelID_vita"] = data.tunnelID_vita;
			return pJSONClass;
		}

		/// <summary>
		/// JsonNodeToData.
		/// </summary>
		/// <returns>The node to data.</returns>
		/// <param name="json">Json.</param>
		public override ChapterData JsonNodeToData(JSONNode json)
		{
			// Starts from a new ChapterData, so a field this method does not read keeps its
			// initializer value.
			ChapterData data=new ChapterData();
			data.name=json["name"].Value;

			//stage
			data.stages=new List<StageDataBlock>();
			// stages and collectibles must be present as arrays. Only phases is checked for null,
			// and a missing phases array leaves an empty list.
			JSONArray pStageArray=json["stages"] as JSONArray;
			for(int i=0;i<pStageArray.Count;i++)
			{
				StageDataBlock pDataBlock=new StageDataBlock();
				pDataBlock.JsonToData(pStageArray[i]);
				data.stages.Add(pDataBlock);
			}
			//collectible
			data.collectibles=new List<CollectibleDataBlock>();
			JSONArray pCollectibleArray=json["collectibles"] as JSONArray;
			for(int i=0;i<pCollectibleArray.Count;i++)
			{
				CollectibleDataBlock pDataBlock=new CollectibleDataBlock();
				pDataBlock.JsonToData(pCollectibleArray[i]);
				data.collectibles.Add(pDataBlock);
			}
			//phase
			data.phases=new List<PhaseDataBlock>();
			JSONArray pPhaseArray=json["phases"] as JSONArray;
			if(pPhaseArray!=null)
			{
				for(int i=0;i<pPhaseArray.Count;i++)
				{
					PhaseDataBlock pDataBlock=new PhaseDataBlock();
					pDataBlock.JsonToData(pPhaseArray[i]);
					data.phases.Add(pDataBlock);
				}
			}



			//其他数据
			if(json["chapterType"].Value!=string.Empty)
			{
				// Runs only when the name is non-empty; otherwise chapterType keeps its default.
				// An unknown name makes Enum.Parse throw, and the whole chapter then fails to
				// load.
				data.chapterType=(ChapterType) Enum.Parse(typeof(ChapterType),json["chapterType"].Value);
			}
			data.sortOrder=json["sortOrder"].AsInt;
			data.displayName=json["displayName"].Value;
			data.unlockScore=json["unlockScore"].AsInt;
			data.unlockChapterName=json["unlockChapterName"].Value;
			data.startPhase=json["startPhase"].AsInt;          
			data.genDist=json["genDist"].AsFloat;
			data.maxCollectibleNum=json["maxCollectibleNum"].AsInt;
			data.maxComboNum=json["maxComboNum"].AsInt;
			data.loseCollectibleRate=json["loseCollectibleRate"].AsFloat;
			data.collectibleFrequency=json["collectibleFrequency"].AsInt;
			data.generationWaitTime=json["generationWaitTime"].AsFloat;
			//玩家速度
			data.playerStorySpeed=json["playerStorySpeed"].AsFloat;
			data.playerNormalSpeed=json["playerNormalSpeed"].AsFloat;
			data.playerStarSpeed=json["playerStarSpeed"].AsFloat;
			data.fishBirdTrackSpeed=json["fishBirdTrackSpeed"].AsFloat;
			data.fishBirdTrackSpeedSlow=json["fishBirdTrackSpeedSlow"].AsFloat;
			//速度与障碍物生成时间曲线
			data.speedCurveNormal=new BrokenLine2DFunction();
			data.speedCurveNormal.JsonToData(json["speedCurveNormal"]);
			data.speedCurveStar=new BrokenLine2DFunction();
			data.speedCurveStar.JsonToData(json["speedCurveStar"]);
			data.generationTimeCurve=new BrokenLine2DFunction();
			data.generationTimeCurve.JsonToData(json["generationTimeCurve"]);
			//龙
			data.invincibleTime=json["invincibleTime"].AsFloat;
			data.breathTime=json["breathTime"].AsFloat;
			data.dragonTrackID=json["dragonTrackID"].Value;
			data.dragonTrackID_vita=json["dragonTrackID_vita"].Value;
			data.tunnelID=json["tunnelID"].Value;
			//可能有空的...因为刚加上去...
			data.trailNormalSpeed=json["trailNormalSpeed"]!=null ? json["trailNormalSpeed"].AsFloat : 30;
			data.trailStarSpeed=json["trailStarSpeed"]!=null ? json["trailStarSpeed"].AsFloat : 30;
			data.trailStorySpeed=json["trailStorySpeed"]!=null ? json["trailStorySpeed"].AsFloat : 30;
            //---以下为新增的跟Vita龙系统有关的数据---
            data.dragonMaxSpeed = json["dragonMaxSpeed"] != null ? json["dragonMaxSpeed"].AsFloat : 70.0f;
            data.dragonTurnLRDecceleration = json["dragonTurnLRDecceleration"] != null ? json["dragonTurnLRDecceleration"].AsFloat : 40;
            data.cameraMaxAccel = json["cameraMaxAccel"] != null ? json["cameraMaxAccel"].AsFloat : 1300;
            data.dragonPaintSpeed = json["dragonPaintSpeed"] != null ? json["dragonPaintSpeed"].AsFloat : 85;
            data.tunnelID_vita = json["tunnelID_vita"] != null ? json["tunnelID_vita"].Value : "Chapter1_Dark";
			return data;
		}
	}
}
