/*
 * Holds the configuration of one chapter as plain fields, three curves and three lists of stage,
 * collectible and phase blocks. Each type has value-based Clone and Equals methods.
 * ChapterData.Clone copies the scalars, clones the curves and clones every block, so the copy
 * shares no block or curve object with the source. The block types also convert themselves to and
 * from JSON objects keyed by their field names. ChapterDataStorage calls these methods when it
 * writes or reads a whole chapter, because ChapterData itself has no JSON methods here.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;
using TelmeLor.Complementary;

namespace TelmeLor.Complementary
{
/// <summary>
/// Chapter数据.
/// </summary>
public class ChapterData:GameDataBase
{
	//章节相关
	public  ChapterType chapterType;
	public  string   displayName=string.Empty;//显示名(但只有在地图那边才会显示)
	public  int      sortOrder=0;//显示顺序
	public  int      unlockScore=0;//开启进度(需要生命的容量数多少)
	public  string unlockChapterName=string.Empty;//解锁章节(需要解锁的章节名称)
	//基础数据
	public int startPhase = 0;//开场时的阶段
	public float genDist;//这个章节生成障碍物时前方的距离
	//水晶
	public int   maxCollectibleNum;//最大收集数(最大连击数)
	public int collectibleFrequency = 1;//水晶刷新频次倍率(频次倍率就会影响到connoractor和scissor组合的出现概率)
	public int   maxComboNum;//最大连击数
	public float loseCollectibleRate = 0.1f;//接收障碍物,但没有怎么出血的时候,如果掉落水晶的概率
	//时间
	public float generationWaitTime;//在读取完场景中的缓存后需要等待多久,再会生成新的障碍物
	//玩家速度
	public float playerStorySpeed;
	public float playerNormalSpeed;
	public float playerStarSpeed;
	//鱼鸟相关
	public  float fishBirdTrackSpeed;
	public  float fishBirdTrackSpeedSlow;
	//龙相关
	public  float invincibleTime;
	public  float breathTime;   //本章喷火多久.本章所有需要喷火的时候都不会播放喷火动作，会改为变身动作
	public  string dragonTrackID=string.Empty;  //我们的目标是，每个章节，龙的轨道动画，都不一样
	public  string dragonTrackID_vita = string.Empty;  //Vita专用
	public  string tunnelID=string.Empty; //我们的目标是，每个章节，洞的模型，都不一样
	public  string tunnelID_vita = string.Empty;  //Vita专用
	//数据曲线
	public TelmeLor.Framework.BrokenLine2DFunction speedCurveNormal = new TelmeLor.Framework.BrokenLine2DFunction();//速度...
	public TelmeLor.Framework.BrokenLine2DFunction speedCurveStar= new TelmeLor.Framework.BrokenLine2DFunction();
    public TelmeLor.Framework.BrokenLine2DFunction generationTimeCurve = new TelmeLor.Framework.BrokenLine2DFunction();//障碍物生成时间...
	//龙拖尾相关
	public float trailStorySpeed = 30;
	public float trailNormalSpeed = 30;
	public float trailStarSpeed = 30;
    //---以下为新增的跟Vita龙系统有关的数据---
    public float dragonMaxSpeed;//龙前进速度
    public float dragonTurnLRDecceleration;//转弯龙减速度
    public float cameraMaxAccel;//相机加速速度
    public float dragonPaintSpeed;//龙尾颜色扩散速度


    /// <summary>
    /// Returns dragonTrackID; dragonTrackID_vita has no accessor of its own here.
    /// </summary>
    public string DragonTrackID
	{
		get { return dragonTrackID; }
	}
	/// <summary>
	/// Returns tunnelID_vita, not tunnelID, so callers of this property get the Vita tunnel model
	/// ID.
	/// </summary>
	public string TunnelID
	{
		get { return tunnelID_vita; }
	}
	public List<StageDataBlock> stages=new List<StageDataBlock>();
	public List<CollectibleDataBlock> collectibles=new List<CollectibleDataBlock>();
	/// <summary>
	/// Indices such as startPhase and those passed to IsPhaseValid are positions in this list; all
	/// three lists keep the order of their JSON arrays.
	/// </summary>
	public List<PhaseDataBlock>  phases=new List<PhaseDataBlock>();

	/// <summary>
	/// Checks an index against phases. With 3 phases, 0 to 2 pass while 3 and -1 fail; with an
	/// empty list every index fails. Call it before indexing phases with a stored value such as
	/// startPhase.
	/// </summary>
	public bool IsPhaseValid(int phase)
	{
		return phase>=0 && phase<phases.Count;
	}

	/// <summary>
	/// Builds a deep copy. Value fields and strings are assigned, each curve goes through its own
	/// Clone, and each list is rebuilt from a new Clone of every block, so editing the copy's lists
	/// or blocks leaves this instance unchanged.
	/// </summary>
	public override object Clone()
	{
		ChapterData pData=new ChapterData();
		pData.name=name;
		pData.chapterType=chapterType;
		pData.sortOrder=this.sortOrder;
		pData.displayName=displayName;
		pData.unlockScore=this.unlockScore;
		pData.startPhase=this.startPhase;
		pData.unlockChapterName=this.unlockChapterName;
		pData.genDist=this.genDist;
		pData.maxCollectibleNum=this.maxCollectibleNum;
		pData.maxComboNum=this.maxComboNum;
		pData.collectibleFrequency=this.collectibleFrequency;
		pData.loseCollectibleRate=this.loseCollectibleRate;
		pData.generationWaitTime=this.generationWaitTime;
		pData.playerStorySpeed=this.playerStorySpeed;
		pData.playerNormalSpeed=this.playerNormalSpeed;
		pData.playerStarSpeed=this.playerStarSpeed;
		pData.trailNormalSpeed=this.trailNormalSpeed;
		pData.trailStarSpeed=this.trailStarSpeed;
		pData.trailStorySpeed=this.trailStorySpeed;
		pData.fishBirdTrackSpeed=this.fishBirdTrackSpeed;
		pData.fishBirdTrackSpeedSlow=this.fishBirdTrackSpeedSlow;
		pData.speedCurveNormal=this.speedCurveNormal.Clone() as BrokenLine2DFunction;
		pData.speedCurveStar=this.speedCurveStar.Clone() as BrokenLine2DFunction;
		pData.generationTimeCurve=this.generationTimeCurve.Clone() as BrokenLine2DFunction;
        pData.invincibleTime = this.invincibleTime;
        pData.breathTime = this.breathTime;
        pData.dragonTrackID = this.dragonTrackID;
        pData.dragonTrackID_vita = this.dragonTrackID_vita;
        pData.tunnelID = this.tunnelID;
        pData.dragonMaxSpeed = this.dragonMaxSpeed;
        pData.dragonTurnLRDecceleration = this.dragonTurnLRDecceleration;
        pData.cameraMaxAccel = this.cameraMaxAccel;
        pData.dragonPaintSpeed = this.dragonPaintSpeed;
        pData.tunnelID_vita = this.tunnelID_vita;
		// Capacity is preset to the source count, and the foreach keeps block order; that order
		// matters because Equals compares blocks by index.
		pData.stages=new List<StageDataBlock>(stages.Count);
		foreach(StageDataBlock pStageDataBlock in stages)
		{
			pData.stages.Add(pStageDataBlock.Clone() as StageDataBlock);
		}
		pData.collectibles=new List<CollectibleDataBlock>(collectibles.Count);
		foreach(CollectibleDataBlock pCollectibleDataBlock in collectibles)
		{
			pData.collectibles.Add(pCollectibleDataBlock.Clone() as CollectibleDataBlock);
		}
		pData.phases=new List<PhaseDataBlock>(phases.Count);
		foreach(PhaseDataBlock pPhaseDataBlock in phases)
		{
			pData.phases.Add(pPhaseDataBlock.Clone() as PhaseDataBlock);
		}
		return pData;
	}

	/// <summary>
	/// Compares by value, and other must not be null. List sizes are checked first so the index
	/// loops below cannot run past other's lists. Blocks are then compared at the same index, so
	/// the same blocks in a different order count as unequal.
	/// </summary>
	public bool Equals(ChapterData other)
	{
		if(stages.Count!=other.stages.Count)
		{
			return false;
		}
		if(collectibles.Count!=other.collectibles.Count)
		{
			return false;
		}
		if(phases.Count!=other.phases.Count)
		{
			return false;
		}

		// &= evaluates every pair instead of stopping at the first mismatch; the result is the
		// same either way.
		bool pFlag=true;
		for(int i=0;i<stages.Count;i++)
		{
			pFlag &=stages[i].Equals(other.stages[i]);
		}

		bool pFlag1=true;
		for(int i=0;i<collectibles.Count;i++)
		{
			pFlag1 &=collectibles[i].Equals(other.collectibles[i]);
		}

		bool pFlag2=true;
		for(int i=0;i<phases.Count;i++)
		{
			pFlag2 &=phases[i].Equals(other.phases[i]);
		}

		// If a curve on this side is null, the result is false instead of an exception, because &&
		// stops before Equals is called on it.
		return pFlag && pFlag1 && pFlag2
			&& chapterType==other.chapterType
			&& sortOrder==other.sortOrder
			&& displayName==other.displayName
			&& unlockScore==other.unlockScore
			&& startPhase==other.startPhase
			&& unlockChapterName==other.unlockChapterName
			&& genDist==other.genDist
			&& maxCollectibleNum==other.maxCollectibleNum
			&& maxComboNum==other.maxComboNum
			&& collectibleFrequency==other.collectibleFrequency
			&& loseCollectibleRate==other.loseCollectibleRate
			&& generationWaitTime==other.generationWaitTime
			&& playerStorySpeed==other.playerStorySpeed
			&& playerNormalSpeed==other.playerNormalSpeed
			&& playerStarSpeed==other.playerStarSpeed
			&& fishBirdTrackSpeed==other.fishBirdTrackSpeed
			&& fishBirdTrackSpeedSlow==other.fishBirdTrackSpeedSlow
			&& speedCurveNormal!=null
			&& speedCurveNormal.Equals(other.speedCurveNormal)
			&& speedCurveStar!=null
			&& speedCurveStar.Equals(other.speedCurveStar)
			&& generationTimeCurve!=null
			&& generationTimeCurve.Equals(other.generationTimeCurve)
			&& invincibleTime==other.invincibleTime
			&& breathTime==other.breathTime
			&& dragonTrackID==other.dragonTrackID
			&& dragonTrackID_vita==other.dragonTrackID_vita
			&& tunnelID==other.tunnelID
			&& dragonMaxSpeed == other.dragonMaxSpeed
			&& dragonTurnLRDecceleration == other.dragonTurnLRDecceleration
			&& cameraMaxAccel == other.cameraMaxAccel
			&&  dragonPaintSpeed == other.dragonPaintSpeed
			&& tunnelID_vita == other.tunnelID_vita;
	}

}


/// <summary>
/// Stage数据块.
/// </summary>
public class StageDataBlock:ICloneable
{
	public string name=string.Empty;//障碍物的名字
	public float probability=1.0f;//如果多个障碍物随机出现的时候，不同类型的障碍物出现的几率
	public float rotateSpeed=0.0f;//旋转速度

	// IClonable method
	public object Clone()
	{
		// Copies field by field; all three fields are numbers or strings, so nothing is shared
		// that could be changed in place.
		StageDataBlock pDataBlock=new StageDataBlock();
		pDataBlock.name=name;
		pDataBlock.probability=probability;
		pDataBlock.rotateSpeed=rotateSpeed;
		return pDataBlock;
	}

	// JSON methods
	public JSONNode DataToJson()
	{
		// Writes each field under a key equal to its name; JsonToData reads the same keys back.
		JSONClass pJsonClass=new JSONClass();
		pJsonClass["name"]=name;
		pJsonClass["probability"].AsFloat=probability;
		pJsonClass["rotateSpeed"].AsFloat=rotateSpeed;
		return pJsonClass;
	}

	/// <summary>
	/// Every field is overwritten from the node, so the initial values, such as probability 1.0, do
	/// not act as defaults when a key is absent.
	/// </summary>
	public void JsonToData(JSONNode json)
	{
		name=json["name"].Value;
		probability=json["probability"].AsFloat;
		rotateSpeed=json["rotateSpeed"].AsFloat;

	}

	// Custom methods
	public bool Equals(StageDataBlock other)
	{
		// Floats are compared exactly, and other must not be null.
		return name==other.name &&
			probability==other.probability &&
			rotateSpeed==other.rotateSpeed;
	}
}

/// <summary>
/// Collectible数据块.
/// </summary>
public class CollectibleDataBlock:ICloneable
{

	public string name=string.Empty;
	public float  probability=1.0f;


	// IClonable method
	public object Clone()
	{
		// Both fields are a string and a float, so the copy is independent of the source.
		CollectibleDataBlock pData=new CollectibleDataBlock();
		pData.name=name;
		pData.probability=probability;
		return pData;
	}

	// JSON methods
	public JSONNode DataToJson()
	{
		JSONClass pJsonClass=new JSONClass();
		pJsonClass["name"]=name;
		pJsonClass["probability"].AsFloat=probability;
		return pJsonClass;
	}

	/// <summary>
	/// Uses the same keys as DataToJson, and the field initializers are overwritten even when a key
	/// is missing.
	/// </summary>
	public void JsonToData(JSONNode json)
	{
		name=json["name"].Value;
		probability=json["probability"].AsFloat;

	}

	// Custom methods
	public bool Equals(CollectibleDataBlock other)
	{
		return name==other.name &&
			probability==other.probability;

	}
}

/// <summary>
/// 阶段数据块
/// </summary>
public class PhaseDataBlock:ICloneable
{
	public float obstacleSpeed;//障碍物的移动速度(Story或者Normal阶段的障碍物的速度)
	public float playerSpeed;//玩家的移动速度(Story或者Normal阶段的玩家的速度)
	public float obstacleSpeedStar;//(Normal阶段)...
	public float playerSpeedStar;//...(Normal阶段)
	public int modelState;//-1代表unused, ModelState.StoryGround
	public int trailState;//同上
	public int startStage;//起始阶段...障碍物的起始值与偏移值...
	public int endStage;//终止阶段...
	public int startCollectible;
	public int endCollectible;
    public int positiveObstacleCount;//不同阶段...具有的正向障碍物的数量(请处理成与障碍物的Id是一样的)
    public int negativeObstacleCount;//不同阶段...具有的负向障碍物的数量
	// IClonable method
	public object Clone()
	{
		// All twelve fields are value types, so this copy is fully independent.
		PhaseDataBlock pData=new PhaseDataBlock();
		pData.obstacleSpeed=obstacleSpeed;
		pData.playerSpeed=playerSpeed;
		pData.obstacleSpeedStar=obstacleSpeedStar;
		pData.playerSpeedStar=playerSpeedStar;
		pData.modelState=modelState;
		pData.trailState=trailState;    
		pData.startStage=startStage;
		pData.endStage=endStage;                
		pData.startCollectible=startCollectible;
		pData.endCollectible=endCollectible;
		pData.positiveObstacleCount=positiveObstacleCount;
		pData.negativeObstacleCount=negativeObstacleCount;
		return pData;
	}
	// JSON methods
	public JSONNode DataToJson()

	{       
		// These twelve keys match JsonToData and Equals. A field added to this class must be added
		// to Clone, to both JSON methods and to Equals for copies, files and comparisons to stay
		// in step.
		JSONClass pJsonClass=new JSONClass();
		pJsonClass["obstacleSpeed"].AsFloat=obstacleSpeed;
		pJsonClass["playerSpeed"].AsFloat=playerSpeed;
		pJsonClass["obstacleSpeedStar"].AsFloat=obstacleSpeedStar;
		pJsonClass["playerSpeedStar"].AsFloat=playerSpeedStar;
		pJsonClass["modelState"].AsInt=modelState;
		pJsonClass["trailState"].AsInt=trailState;    
		pJsonClass["startStage"].AsInt=startStage;
		pJsonClass["endStage"].AsInt=endStage;                
		pJsonClass["startCollectible"].AsInt=startCollectible;
		pJsonClass["endCollectible"].AsInt=endCollectible;
		pJsonClass["positiveObstacleCount"].AsInt=positiveObstacleCount;
		pJsonClass["negativeObstacleCount"].AsInt=negativeObstacleCount;

		return pJsonClass;
	}

	/// <summary>
	/// modelState and trailState are read as ints, so the -1 that marks them unused is stored as a
	/// plain number.
	/// </summary>
	public void JsonToData(JSONNode json)
	{
		obstacleSpeed=json["obstacleSpeed"].AsFloat;
		playerSpeed=json["playerSpeed"].AsFloat;
		obstacleSpeedStar=json["obstacleSpeedStar"].AsFloat;
		playerSpeedStar=json["playerSpeedStar"].AsFloat;
		modelState=json["modelState"].AsInt;
		trailState=json["trailState"].AsInt;    
		startStage=json["startStage"].AsInt;
		endStage=json["endStage"].AsInt;
		startCollectible=json["startCollectible"].AsInt;
		endCollectible=json["endCollectible"].AsInt;
		positiveObstacleCount=json["positiveObstacleCount"].AsInt;
		negativeObstacleCount=json["negativeObstacleCount"].AsInt;

	}
	
	// Custom methods
	public bool Equals(PhaseDataBlock other)
	{
		return 	obstacleSpeed==other.obstacleSpeed &&
			playerSpeed==other.playerSpeed &&
			obstacleSpeedStar==other.obstacleSpeedStar &&
			playerSpeedStar==other.playerSpeedStar &&                
			modelState==other.modelState &&
			trailState==other.trailState &&     
			startStage==other.startStage &&
			endStage==other.endStage &&
			startCollectible==other.startCollectible &&
			endCollectible==other.endCollectible &&
            positiveObstacleCount == other.positiveObstacleCount &&
            negativeObstacleCount == other.negativeObstacleCount;
	}

}
}
