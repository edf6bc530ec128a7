/*
 * Defines the data for sectors, level stages with their obstacle blocks, and tracks built from 3D
 * Bezier curves, plus two storages that turn a stage or a track into a JSON object and back. Each
 * data type deep-copies itself through Clone, so nested lists of obstacles or curves are rebuilt
 * element by element rather than shared. The storages write the object's name and one JSON array
 * for the nested list, and each element is written and read by the element type's own conversion
 * methods, so the key names used for writing must match those used for reading. Reading in both
 * storages builds a new object instead of filling an existing one.
 */
using TelmeLor.Framework;
using System;
using System.Collections.Generic;

namespace TelmeLor.Complementary
{
    /// <summary>
    /// 扇形节点数据
    /// </summary>
    [Serializable]
    public class SectorData : ICloneable
    {
        /// <summary>
        /// 扇形类型
        /// </summary>
        public SectorType type;
        /// <summary>
        /// 节点角度
        /// </summary>
        public float angle = 60;
        /// <summary>
        /// 旋转角度
        /// </summary>
        public float rotateAngle;
        /// <summary>
        /// 层号
        /// </summary>
        public int layerNum;
        /// <summary>
        /// 组号
        /// </summary>
        public int groupNum;
        /// <summary>
        /// 碰撞器偏差角度
        /// </summary>
        public float colliderOffsetAngle;
        /// <summary>
        /// 角度插值偏差
        /// </summary>
        public float angleIntervalOffset;

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every field is a value type or an enum, so this member-wise copy shares nothing with
            // the source. A field added to the class has to be added here and also to DataToJson,
            // JsonToData, Equals and CopyFrom to keep all five in step.
            return new SectorData
            {
                type = type,
                angle = angle,
                rotateAngle = rotateAngle,
                layerNum = layerNum,
                groupNum = groupNum,
                colliderOffsetAngle = colliderOffsetAngle,
                angleIntervalOffset = angleIntervalOffset
            };
        }

        /// <summary>
        /// 数据转化为JSON格式
        /// </summary>
        /// <returns></returns>
        public JSONNode DataToJson()
        {
            JSONClass json = new JSONClass();
            // The enum is stored by its member name, not its number, and JsonToData reads it back
            // with Enum.Parse. Renaming a SectorType member therefore stops saved data from
            // loading, while reordering the members does not.
            json["type"] = type.ToString();
            json["angle"].AsFloat = angle;
            json["rotateAngle"].AsFloat = rotateAngle;
            json["layerNum"].AsInt = layerNum;
            json["groupNum"].AsInt = groupNum;
            json["colliderOffsetAngle"].AsFloat = colliderOffsetAngle;
            json["angleIntervalOffset"].AsFloat = angleIntervalOffset;

            return json;
        }

        /// <summary>
        /// JSON格式数据转化为对应Data
        /// </summary>
        /// <param name="json"></param>
        public void JsonToData(JSONNode json)
        {
            // Type is parsed first, so if Enum.Parse throws because the stored text names no
            // SectorType member, no field of this object has changed yet.
            type = (SectorType)Enum.Parse(typeof(SectorType), json["type"].Value);
            angle = json["angle"].AsFloat;
            rotateAngle = json["rotateAngle"].AsFloat;
            layerNum = json["layerNum"].AsInt;
            groupNum = json["groupNum"].AsInt;
            colliderOffsetAngle = json["colliderOffsetAngle"].AsFloat;
            angleIntervalOffset = json["angleIntervalOffset"].AsFloat;
        }

        /// <summary>
        /// 比較兩個SectorData是否相同
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(SectorData other)
        {
            // A null argument gives false instead of throwing.
            if (other == null) return false;
            // All seven fields are compared with exact float equality, so two sectors whose angles
            // are 60 and 60.000004 count as different.
            return type == other.type && angle == other.angle &&
                rotateAngle == other.rotateAngle && layerNum == other.layerNum &&
                groupNum == other.groupNum && colliderOffsetAngle == other.colliderOffsetAngle &&
                angleIntervalOffset == other.angleIntervalOffset;
        }

        /// <summary>
        /// 從其他物件複製資料
        /// </summary>
        /// <param name="other"></param>
        public void CopyFrom(SectorData other)
        {
            // Copies field by field into this existing instance, unlike Clone, which makes a new
            // one, so anything that holds a reference to this object sees the new values. The
            // first line reads other, so other must not be null.
            type = other.type;
            angle = other.angle;
            rotateAngle = other.rotateAngle;
            layerNum = other.layerNum;
            groupNum = other.groupNum;
            colliderOffsetAngle = other.colliderOffsetAngle;
            angleIntervalOffset = other.angleIntervalOffset;
        }
    }

    /// <summary>
    /// 某一段关卡的数据
    /// </summary>
    public class StageData : GameDataBase
    {
        /// <summary>
        /// 关卡内所有障碍物节点集合
        /// </summary>
        public List<ObstacleDataBlock> obstacles = new List<ObstacleDataBlock>();
        /// <summary>
        /// 生成时间偏移
        /// </summary>
        public float genTimeOffset;
        /// <summary>
        /// 生成时间上限
        /// </summary>
        public float genTimeUp;
        /// <summary>
        /// 生成时间下限
        /// </summary>
        public float genTimeDown;
        /// <summary>
        /// 障碍物总数量
        /// </summary>
        public int totalObstacleNum;

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            StageData data = new StageData();
            // name comes from the GameDataBase base class and is copied like the other scalar
            // fields.
            data.name = name;
            data.genTimeOffset = genTimeOffset;
            data.genTimeUp = genTimeUp;
            data.genTimeDown = genTimeDown;
            data.totalObstacleNum = totalObstacleNum;
            // The list is created at the source's size and then filled with a clone of each block,
            // so editing an obstacle in the copy leaves the source stage untouched.
            data.obstacles = new List<ObstacleDataBlock>(obstacles.Count);
            foreach (ObstacleDataBlock obj in obstacles)
            {
                // ObstacleDataBlock.Clone returns an ObstacleDataBlock, so this cast gives back
                // the new block and not null.
                data.obstacles.Add(obj.Clone() as ObstacleDataBlock);
            }
            return data;
        }
    }

    /// <summary>
    /// 障碍物节点数据（原型）
    /// </summary>
    public class ObstacleDataBlock : ICloneable
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string name = string.Empty;
        /// <summary>
        /// 是否初始角度随机
        /// </summary>
        public bool isRandomStartAngle;
        /// <summary>
        /// 是否开启离散角度
        /// </summary>
        public bool isSnap;
        /// <summary>
        /// 离散角度
        /// </summary>
        public float snapAngle;
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // All four fields are a string or value types, so this copy shares no mutable state
            // with the source.
            return new ObstacleDataBlock
            {
                name = name,
                isRandomStartAngle = isRandomStartAngle,
                isSnap = isSnap,
                snapAngle = snapAngle
            };
        }

        /// <summary>
        /// 数据转化为JSON格式
        /// </summary>
        /// <returns></returns>
        public JSONNode DataToJson()
        {
            JSONClass json = new JSONClass();
            json["name"] = name;
            json["isRandomStartAngle"].AsBool = isRandomStartAngle;
            json["isSnap"].AsBool = isSnap;
            json["snapAngle"].AsFloat = snapAngle;

            return json;
        }

        /// <summary>
        /// JSON格式数据转化为对应Data
        /// </summary>
        /// <param name="json"></param>
        public void JsonToData(JSONNode json)
        {
            name = json["name"].Value;
            isRandomStartAngle = json["isRandomStartAngle"].AsBool;
            isSnap = json["isSnap"].AsBool;
            snapAngle = json["snapAngle"].AsFloat;
        }
    }

    /// <summary>
    /// Supplies the JSON conversion of a single StageData to the generic dictionary storage it
    /// derives from. dataName is passed unchanged to the base constructor.
    /// </summary>
    public class StageDataStorage : GameDataDictionaryStorage<StageData>
    {
        public StageDataStorage(string dataName) : base(dataName) { }

        /// <summary>
        /// 将库数据内的单个关卡数据转化为JSON类型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override JSONNode DataToJsonNode(StageData data)
        {
            JSONClass json = new JSONClass();
            json["name"] = data.name;
            JSONArray jsonArray = new JSONArray();
            // Each obstacle is written at its own index, so the array keeps the list order, and an
            // empty list gives an empty array under "obstacles".
            for (int i = 0; i < data.obstacles.Count; ++i)
            {
                jsonArray[i] = data.obstacles[i].DataToJson();
            }
            json["obstacles"] = jsonArray;
            // The reader looks up each key by name, so the order in which these keys are written
            // has no effect on reading.
            json["genTimeOffset"].AsFloat = data.genTimeOffset;
            json["genTimeUp"].AsFloat = data.genTimeUp;
            json["genTimeDown"].AsFloat = data.genTimeDown;
            json["totalObstacleNum"].AsInt = data.totalObstacleNum;

            return json;
        }

        /// <summary>
        /// 将JSON文件内的数据转化为对应的数据
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public override StageData JsonNodeToData(JSONNode json)
        {
            StageData data = new StageData();
            data.name = json["name"].Value;
            data.obstacles = new List<ObstacleDataBlock>();
            // The obstacles entry must hold an array for reading to work: the as cast gives null
            // for any node that is not a JSONArray.
            JSONArray jsonArray = json["obstacles"] as JSONArray;
            for (int i = 0; i < jsonArray.Count; ++i)
            {
                // Each element becomes a new block filled by its own JsonToData, so the list order
                // follows the array order.
                ObstacleDataBlock obj = new ObstacleDataBlock();
                obj.JsonToData(jsonArray[i]);
                data.obstacles.Add(obj);
            }
            data.genTimeOffset = json["genTimeOffset"].AsFloat;
            data.genTimeUp = json["genTimeUp"].AsFloat;
            data.genTimeDown = json["genTimeDown"].AsFloat;
            // totalObstacleNum is taken as stored and is not recomputed from the obstacle list, so
            // it can differ from data.obstacles.Count.
            data.totalObstacleNum = json["totalObstacleNum"].AsInt;

            return data;
        }
    }

    /// <summary>
    /// 赛道数据
    /// </summary>
    public class TrackData : GameDataBase
    {
        /// <summary>
        /// 是否为单向赛道
        /// </summary>
        public bool isOneWayTrack;
        /// <summary>
        /// 赛道曲线列表
        /// </summary>
        public List<BezierCurve3D> curves = new List<BezierCurve3D>();

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // A new list is built and each curve is cloned into it, so curves edited in the copy
            // do not change the source track.
            TrackData data = new TrackData();
            data.name = name;
            data.curves = new List<BezierCurve3D>();
            for (int i = 0; i < curves.Count; ++i)
            {
                data.curves.Add(curves[i].Clone() as BezierCurve3D);
            }
            data.isOneWayTrack = isOneWayTrack;
            return data;
        }

        /// <summary>
        /// 比較兩個TrackData是否相同
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(TrackData other)
        {
            // Tracks with different curve counts are unequal at once. Otherwise the curves are
            // compared pair by pair in order, so the same curves in a different order make two
            // tracks unequal.
            if (curves.Count != other.curves.Count) return false;

            bool result = true;
            for (int i = 0; i < curves.Count; ++i)
            {
                // With &= the loop keeps going after a mismatch, so Equals runs for every pair,
                // and the result stays true only if all pairs match.
                result &= curves[i].Equals(other.curves[i]);
            }
            // name is not compared, so two tracks with different names but the same curves and
            // direction are equal.
            return result && isOneWayTrack == other.isOneWayTrack;
        }
    }

    /// <summary>
    /// Supplies the JSON conversion of a single TrackData to the generic dictionary storage it
    /// derives from. dataName is passed unchanged to the base constructor.
    /// </summary>
    public class TrackDataStorage : GameDataDictionaryStorage<TrackData>
    {
        public TrackDataStorage(string dataName) : base(dataName) { }

        /// <summary>
        /// 將資料轉換為JSON格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override JSONNode DataToJsonNode(TrackData data)
        {
            JSONClass json = new JSONClass();
            json["name"] = data.name;
            JSONArray jsonArray = new JSONArray();
            for (int i = 0; i < data.curves.Count; ++i)
            {
                // Each curve writes its own JSON through BezierCurve3D.DataToJson, in list order,
                // so the curves come back in the same order on reading.
                jsonArray[i] = data.curves[i].DataToJson();
            }
            json["curves"] = jsonArray;
            json["isOneWayTrack"].AsBool = data.isOneWayTrack;

            return json;
        }

        /// <summary>
        /// 將JSON格式轉換為資料
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public override TrackData JsonNodeToData(JSONNode json)
        {
            TrackData data = new TrackData();
            data.name = json["name"].Value;
            data.curves = new List<BezierCurve3D>();
            // The curves entry must hold an array for reading to work: the as cast gives null for
            // any node that is not a JSONArray.
            JSONArray jsonArray = json["curves"] as JSONArray;
            for (int i = 0; i < jsonArray.Count; ++i)
            {
                // Each element becomes a new curve filled by its own JsonToData, which is the
                // counterpart of the DataToJson used when writing.
                BezierCurve3D bezierCurve = new BezierCurve3D();
                bezierCurve.JsonToData(jsonArray[i]);
                data.curves.Add(bezierCurve);
            }
            // The one-way flag is read after the curves, and it overwrites the false value that a
            // new TrackData starts with.
            data.isOneWayTrack = json["isOneWayTrack"].AsBool;

            return data;
        }
    }
}
