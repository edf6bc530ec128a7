/*
 * Models a 3D cubic bezier spline as an ordered list of BezierCurveNode3D objects, optionally
 * closed so the tail connects back to the head. Each node caches the control points and arc length
 * of the segment to its successor. Every edit (InsertNode, RemoveNode, InsertCurve, SetLoop,
 * Recalculate) therefore relinks the affected neighbours through OnChangePrev/OnChangeNext and
 * then calls CalculateLength to refresh the summed length. Queries map a distance or ratio onto
 * one segment and evaluate position, tangent and up through MathUtil. Move and SimulateMove walk
 * along segments by distance, the curve maker methods return reordered, reversed or trimmed
 * clones, and the state round-trips through JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Framework
{
    /// <summary>
    /// BezierCurve3D<BezierCurveNode3D>, BezierCurveNode3Dは一本の滑らかな3Dベジェ曲線を構成します（ベジェスプライン）。
    /// </summary>
    public class BezierCurve3D  : IFCJSONable, System.ICloneable
    {
        /// <summary>
        /// 曲線の名前.
        /// </summary>
        public string name = "NewCurve";

        /// <summary>
        /// 曲線を構成するノード群.
        /// </summary>
        public List<BezierCurveNode3D> nodes;

        /// <summary>
        /// ループであるかどうか.
        /// </summary>
        public bool isLoop;

        /// <summary>
        /// 曲線を構成する3D座標点群を生成する時に用いる曲線上の分割間隔.
        /// </summary>
        public float step;

        /// <summary>
        /// 曲線の長さ.
        /// </summary>
        public float length;

        /// <summary>
        /// セットアップ.
        /// </summary>
        public BezierCurve3D()
        {
            // nodes is created here so that head, tail and all list operations work on a new
            // curve; JsonToData later replaces the list wholesale.
            nodes = new List<BezierCurveNode3D>();
        }

        /// <summary>
        /// 曲線のHeadノードです（read-only）.
        /// </summary>
        public BezierCurveNode3D head { get { return (nodes.Count > 0) ? nodes[0] : null; } }

        /// <summary>
        /// 曲線のTailノードです（read-only）.
        /// </summary>
        public BezierCurveNode3D tail { get { return (nodes.Count > 0) ? nodes[nodes.Count - 1] : null; } }

        /// <summary>
        /// 曲線をクローンします.
        /// </summary>
        public object Clone()
        {
            // Each node is cloned, so the copy can be relinked or edited without touching this
            // curve. The length field is not carried over; it stays at zero until CalculateLength,
            // Recalculate or a method that calls them runs on the copy.
            BezierCurve3D newCurve = new BezierCurve3D();
            newCurve.name = name;
            for (int i = 0; i < nodes.Count; i++)
            {
                newCurve.nodes.Add(nodes[i].Clone() as BezierCurveNode3D);
            }
            newCurve.isLoop = isLoop;
            newCurve.step = step;
            return newCurve;
        }

        #region Json
        /// <summary>
        /// Writes name, each node's JSON in list order, isLoop and step. length is not stored; it
        /// can be rebuilt by CalculateLength from the nodes' saved arcLengthToNext values.
        /// </summary>
        public JSONNode DataToJson()
        {
            JSONClass json = new JSONClass();
            json["name"] = name;
            JSONArray jsonNodes = new JSONArray();
            for (int i = 0; i < nodes.Count; i++)
            {
                jsonNodes[i] = nodes[i].DataToJson();
            }
            json["nodes"] = jsonNodes;
            json["isLoop"].AsBool = isLoop;
            json["step"].AsFloat = step;
            return json;
        }

        /// <summary>
        /// Nodes are read back with their saved control points and arc lengths, so segments can be
        /// evaluated without relinking. length itself is not read and keeps its old value until
        /// CalculateLength runs.
        /// </summary>
        public void JsonToData(JSONNode json)
        {
            name = json["name"].Value;
            nodes = new List<BezierCurveNode3D>();

            JSONArray jsonNodes = json["nodes"].AsArray;
            for (int i = 0; i < jsonNodes.Count; i++)
            {
                BezierCurveNode3D nodeTemp = new BezierCurveNode3D();
                nodeTemp.JsonToData(jsonNodes[i]);
                nodes.Add(nodeTemp);
            }
            isLoop = json["isLoop"].AsBool;
            // When the step entry is absent, step falls back to 35.
            step = (json["step"] == null) ? 35f : json["step"].AsFloat;
        }
        #endregion

        /// <summary>
        /// 他の3Dベジェ曲線と等しいかどうか.
        /// </summary>
        public bool Equals(BezierCurve3D other)
        {
            // The comparison covers the nodes in order, isLoop and step; name and length are
            // ignored. Curves with different node counts are unequal before any node is compared.
            if (other == null) { return false; }
            if (this.nodes.Count != other.nodes.Count) { return false; }
            bool equals = true;
            for (int i = 0; i < nodes.Count; i++)
            {
                equals &= this.nodes[i].Equals(other.nodes[i]);
            }
            equals &=
                (this.isLoop == other.isLoop) &&
                (this.step == other.step);
            return equals;
        }

        #region querys
        /// <summary>
        /// 曲線の長さを更新します.
        /// </summary>
        public void CalculateLength()
        {
            // On a loop every node owns a segment, including tail to head. On an open curve the
            // tail's arcLengthToNext is left out because the tail has no successor, so any value
            // left in it from an earlier loop does not count. Example: arc lengths 2, 3 and 4 sum
            // to 9 on a loop and to 5 when open.
            length = 0;
            if (isLoop)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    length += nodes[i].arcLengthToNext;
                }
            }
            else
            {
                for (int i = 0; i < (nodes.Count - 1); i++)
                {
                    length += nodes[i].arcLengthToNext;
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// 指定した位置にノードを挿入。ノード間の接続を自動的に更新するため、そのまま利用可能。
        /// </summary>
        public void InsertNode(BezierCurveNode3D newNode, int index)
        {
            // Duplicates and indices outside 0..Count are ignored without error. Links are set up
            // before nodes.Insert, so head and tail below still refer to the current ends, not to
            // newNode.
            if ((!nodes.Contains(newNode)) && (index >= 0) && (index <= nodes.Count))
            {
                // At index 0 the new node becomes the predecessor of the old head and, on a loop,
                // the successor of the tail.
                if (index == 0)
                {
                    ///頭に挿入
                    if (head != null)
                    {
                        newNode.OnChangeNext(head);
                        head.OnChangePrev(newNode);
                    }
                    if (isLoop)
                    {
                        if (tail != null)
                        {
                            newNode.OnChangePrev(tail);
                            tail.OnChangeNext(newNode);
                        }
                    }
                }
                else if (index == nodes.Count)
                {
                    ///尻に挿入
                    if (tail != null)
                    {
                        newNode.OnChangePrev(tail);
                        tail.OnChangeNext(newNode);
                    }
                    // On a loop the appended node also closes the ring by linking forward to head.
                    if (isLoop)
                    {
                        if (head != null)
                        {
                            newNode.OnChangeNext(head);
                            head.OnChangePrev(newNode);
                        }
                    }
                }
                else
                {
                    ///中間に挿入
                    BezierCurveNode3D prevNode = nodes[index - 1];
                    // Middle case: 0 < index < Count, so both neighbours exist and the new node is
                    // spliced between nodes[index-1] and nodes[index].
                    BezierCurveNode3D nextNode = nodes[index];
                    newNode.OnChangePrev(prevNode);
                    newNode.OnChangeNext(nextNode);
                    prevNode.OnChangeNext(newNode);
                    nextNode.OnChangePrev(newNode);
                }

                ///ノードを追加
                nodes.Insert(index, newNode);

                ///長さを更新
                CalculateLength();
            }
        }

        /// <summary>
        /// ノードを加える。
        /// </summary>
        public void AppendNode(BezierCurveNode3D newNode)
        {
            // Appending is inserting at Count, so on a loop the new node is linked between tail
            // and head.
            InsertNode(newNode, nodes.Count);
        }

        /// <summary>
        /// 指定したノードの次に挿入する。
        /// </summary>
        public void InsertNodeToNext(BezierCurveNode3D newNode, BezierCurveNode3D refNode)
        {
            // refNode must already be on the curve. The new node goes at refNode's index + 1,
            // between refNode and its successor.
            if ((!nodes.Contains(newNode)) && (nodes.Contains(refNode)))
            {
                InsertNode(newNode, nodes.IndexOf(refNode) + 1);
            }
        }

        /// <summary>
        /// 指定したノードの前に挿入する。
        /// </summary>
        public void InsertNodeToPrev(BezierCurveNode3D newNode, BezierCurveNode3D refNode)
        {
            // Inserting at refNode's own index pushes refNode one place back, so the new node
            // lands directly before it. Inserting before head uses the index 0 branch of
            // InsertNode.
            if ((!nodes.Contains(newNode)) && (nodes.Contains(refNode)))
            {
                InsertNode(newNode, nodes.IndexOf(refNode));
            }
        }

        /// <summary>
        /// ノードを削除しデータを再計算する。
        /// </summary>
        public void RemoveNode(BezierCurveNode3D node)
        {
            // Removing a node that is not on the curve does nothing. The neighbours are found
            // before removal; on an open curve, removing head or tail leaves one of them null, so
            // nothing is relinked and the new end keeps its old control points.
            if (nodes.Contains(node))
            {
                int index = nodes.IndexOf(node);
                BezierCurveNode3D prevNode = GetPrevNode(index);
                BezierCurveNode3D nextNode = GetNextNode(index);
                if (prevNode != null && nextNode != null)
                {
                    prevNode.OnChangeNext(nextNode);
                    nextNode.OnChangePrev(prevNode);
                }
                nodes.Remove(node);
                CalculateLength();
            }
        }

        /// <summary>
        /// fromNodeからtoNodeまでのノードを削除しデータを再計算する。
        /// </summary>
        public void RemoveNodes(BezierCurveNode3D fromNode, BezierCurveNode3D toNode)
        {
            ///indexを求める
            int fromNodeIndex = nodes.IndexOf(fromNode);
            // fromNode, toNode and every node between them are removed; both must be on the curve.
            int toNodeIndex = nodes.IndexOf(toNode);
            BezierCurveNode3D prevNodeFrom = GetPrevNode(fromNodeIndex);
            BezierCurveNode3D nextNodeTo = GetNextNode(toNodeIndex);
            ///ノードの接続を更新
            if (prevNodeFrom != null && nextNodeTo != null)
            {
                prevNodeFrom.OnChangeNext(nextNodeTo);
                nextNodeTo.OnChangePrev(prevNodeFrom);
            }
            ///ノードを削除
            if (fromNodeIndex <= toNodeIndex)
            {
                nodes.RemoveRange(fromNodeIndex, toNodeIndex - fromNodeIndex + 1);
            }
            else
            {
                // When fromNode comes after toNode, the range wraps past the tail. The end of the
                // list is removed first, so indices before fromNodeIndex are unchanged for the
                // second RemoveRange. Example: with 5 nodes, from 3 and to 1 removes indices 3 and
                // 4, then 0 and 1, leaving only the node that was at index 2.
                nodes.RemoveRange(fromNodeIndex, nodes.Count - fromNodeIndex);
                nodes.RemoveRange(0, toNodeIndex + 1);
            }
            CalculateLength();
        }

        /// <summary>
        /// ノードの接続情報を更新
        /// </summary>
        public void UpdateNode(BezierCurveNode3D node)
        {
            // Call this after editing a node's position or tangents. It rebuilds the links on both
            // sides, refreshing the node's and its neighbours' control points and arc lengths,
            // then the total length.
            if (nodes.Contains(node))
            {
                int index = nodes.IndexOf(node);
                BezierCurveNode3D prevNode = GetPrevNode(index);
                BezierCurveNode3D nextNode = GetNextNode(index);
                if (prevNode != null)
                {
                    prevNode.OnChangeNext(node);
                    node.OnChangePrev(prevNode);
                }
                if (nextNode != null)
                {
                    node.OnChangeNext(nextNode);
                    nextNode.OnChangePrev(node);
                }
                CalculateLength();
            }
        }

        /// <summary>
        /// 曲線を指定したノードの次に挿入します。
        /// </summary>
        public void InsertCurveToNext(BezierCurve3D newCurve, BezierCurveNode3D refNode, bool isUseInsertCurveLoop)
        {
            // Same placement rule as InsertNodeToNext: newCurve's nodes start right after refNode,
            // and a refNode not on the curve does nothing.
            if (nodes.Contains(refNode))
            {
                InsertCurve(newCurve, nodes.IndexOf(refNode) + 1, isUseInsertCurveLoop);
            }
        }

        /// <summary>
        /// 曲線を指定したノードの位置より手前に挿入します。
        /// </summary>
        public void InsertCurveToPrev(BezierCurve3D newCurve, BezierCurveNode3D refNode, bool isUseInsertCurveLoop)
        {
            if (nodes.Contains(refNode))
            {
                InsertCurve(newCurve, nodes.IndexOf(refNode), isUseInsertCurveLoop);
            }
        }

        /// <summary>
        /// 指定した位置に曲線を挿入する。ノード間の接続を自動的に更新する。
        /// </summary>
        public void InsertCurve(BezierCurve3D newCurve, int index, bool isUseInsertCurveLoop)
        {
            // The inserted curve's node objects are added by reference, not cloned, so afterwards
            // both curves hold the same nodes; pass a Clone to keep newCurve independent. An index
            // outside 0..Count does nothing.
            if ((index >= 0) && (index <= nodes.Count))
            {
                // With isUseInsertCurveLoop set, this curve adopts newCurve's loop flag before
                // linking, so the loop branches below follow the new flag.
                if (isUseInsertCurveLoop)
                {
                    this.isLoop = newCurve.isLoop;
                }
                if (index == 0)
                {
                    ///頭に挿入
                    if (head != null && (newCurve.tail != null))
                    {
                        // At index 0, newCurve's tail leads into the current head; on a loop,
                        // newCurve's head also follows the current tail.
                        newCurve.tail.OnChangeNext(head);
                        head.OnChangePrev(newCurve.tail);
                    }
                    if (isLoop)
                    {
                        if (tail != null && (newCurve.head != null))
                        {
                            newCurve.head.OnChangePrev(tail);
                            tail.OnChangeNext(newCurve.head);
                        }
                    }
                }
                else if (index == nodes.Count)
                {
                    ///尻に挿入
                    if (tail != null && (newCurve.head != null))
                    {
                        // At the end, newCurve's head follows the current tail; on a loop,
                        // newCurve's tail also leads back to the current head.
                        newCurve.head.OnChangePrev(tail);
                        tail.OnChangeNext(newCurve.head);
                    }
                    if (isLoop)
                    {
                        if (head != null && (newCurve.tail != null))
                        {
                            newCurve.tail.OnChangeNext(head);
                            head.OnChangePrev(newCurve.tail);
                        }
                    }
                }
                else
                {
                    ///中間に挿入
                    BezierCurveNode3D prevNode = nodes[index - 1];
                    BezierCurveNode3D nextNode = nodes[index];
                    if (newCurve.head != null)
                    {
                        newCurve.head.OnChangePrev(prevNode);
                        prevNode.OnChangeNext(newCurve.head);
                    }
                    if (newCurve.tail != null)
                    {
                        newCurve.tail.OnChangeNext(nextNode);
                        nextNode.OnChangePrev(newCurve.tail);
                    }
                    // In the middle case the current head and tail stay the ends, so the closing
                    // link between them is simply refreshed.
                    if (isLoop)
                    {
                        tail.OnChangeNext(head);
                        head.OnChangePrev(tail);
                    }
                }

                ///新しい曲線のノードを追加
                nodes.InsertRange(index, newCurve.nodes);

                ///長さを更新
                CalculateLength();
            }
        }

        /// <summary>
        /// 曲線を末尾に加える。
        /// </summary>
        public void AppendCurve(BezierCurve3D newCurve, bool isUseInsertCurveLoop)
        {
            // Inserting at Count places newCurve after the current tail.
            InsertCurve(newCurve, nodes.Count, isUseInsertCurveLoop);
        }

        /// <summary>
        /// ループをセットする。
        /// </summary>
        public void SetLoop(bool isLoop)
        {
            // Turning the loop on links tail to head with the arc length computed. Turning it off
            // leaves the nodes untouched; only CalculateLength then drops the tail segment.
            this.isLoop = isLoop;
            if ((isLoop) && (tail != null) && (head != null))
            {
                tail.OnChangeNext(head, true);
                head.OnChangePrev(tail);
            }
            CalculateLength();
        }

        /// <summary>
        /// autoDestructをセットする。
        /// </summary>
        public void SetAutoDestruct(bool isAutoDestruct)
        {
            // isAutoDestruct is read by Move, which removes such a node from the curve once it has
            // been passed.
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].isAutoDestruct = isAutoDestruct;
            }
        }

        /// <summary>
        /// hasVisitedをセットする。
        /// </summary>
        public void SetFirstVisit(bool hasVisited)
        {
            // hasVisited is set by Move on the nodes it walks over; this resets or presets it for
            // all nodes.
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].hasVisited = hasVisited;
            }
        }

        /// <summary>
        /// 指定したノードに前のノードを取得する（ループ時はtailを返す、それ以外はnull）
        /// </summary>
        public BezierCurveNode3D GetPrevNode(BezierCurveNode3D refNode)
        {
            // Returns null for a node that is not on the curve.
            if (nodes.Contains(refNode))
            {
                return GetPrevNode(nodes.IndexOf(refNode));
            }
            return null;
        }

        /// <summary>
        /// 指定したノードに前のノードを取得する（ループ時はtailを返す、それ以外はnull）
        /// </summary>
        public BezierCurveNode3D GetPrevNode(int index)
        {
            // Example: index 0 steps to -1, so a loop returns tail and an open curve returns null.
            // Any index from 1 to Count returns nodes[index-1].
            index--;
            if (index >= 0)
            {
                return nodes[index];
            }
            else if (isLoop)
            {
                return tail;
            }
            return null;
        }

        /// <summary>
        /// 指定したノードに後ろのノードを取得する（ループ時はheadを返す、それ以外はnull）
        /// </summary>
        public BezierCurveNode3D GetNextNode(BezierCurveNode3D refNode)
        {
            if (nodes.Contains(refNode))
            {
                return GetNextNode(nodes.IndexOf(refNode));
            }
            return null;
        }

        /// <summary>
        /// 指定したノードに後ろのノードを取得する（ループ時はheadを返す、それ以外はnull）
        /// </summary>
        public BezierCurveNode3D GetNextNode(int index)
        {
            // Example: with 4 nodes, index 3 steps to 4, so a loop returns head and an open curve
            // returns null.
            index++;
            if (index < nodes.Count)
            {
                return nodes[index];
            }
            else if (isLoop)
            {
                return head;
            }
            return null;
        }

        /// <summary>
        /// prevNode・nextNode間のbezier曲線から補間する。
        /// </summary>
        public void RefGetPoint(BezierCurvePoint3D result, BezierCurveNode3D prevNode, BezierCurveNode3D nextNode, float ratio)
        {
            // Fills an existing point, so repeated evaluation allocates nothing. Position and
            // tangent come from the segment's cubic bezier, and up is interpolated between the two
            // nodes' up vectors with the same ratio.
            RefCubicBezier(ref result.position, prevNode, nextNode, ratio);
            RefCubicBezierTangent(ref result.tangent, prevNode, nextNode, ratio);
            MathUtil.RefLerp(ref result.up, ref prevNode.up, ref nextNode.up, ratio);
        }

        /// <summary>
        /// 曲線の途中における点を取得する。
        /// </summary>
        public void RefGetPoint(BezierCurvePoint3D result, float ratio)
        {
            // Converts a ratio of the whole length into a distance, then subtracts segment arc
            // lengths until the distance falls inside one segment. Example: arc lengths 2 and 3
            // give length 5; ratio 0.6 gives 3, and since 3 > 2, a distance of 1 is left on
            // segment 1, so currRatio is 1/3. Requires at least one node.
            float locDist = ratio * length;
            int index = 0;
            while (index < nodes.Count && locDist > nodes[index].arcLengthToNext)
            {
                locDist -= nodes[index].arcLengthToNext;
                index++;
            }
            // A distance beyond every segment returns the tail's own position, outTangent and up.
            if (index >= nodes.Count)
            {
                result.position = tail.position;
                result.tangent = tail.outTangent;
                result.up = tail.up;
            }
            else
            {
                BezierCurveNode3D currNode = nodes[index];
                // nextNode is null only at the tail of an open curve, where the point is the node
                // itself.
                BezierCurveNode3D nextNode = GetNextNode(index);
                if (nextNode != null)
                {
                    // currRatio is a share of the segment's arc length used as the bezier
                    // parameter. Because the parameter is not proportional to arc length, points
                    // are only roughly evenly spaced within a segment.
                    float currRatio = locDist / currNode.arcLengthToNext;
                    RefCubicBezier(ref result.position, currNode, nextNode, currRatio);
                    RefCubicBezierTangent(ref result.tangent, currNode, nextNode, currRatio);
                    MathUtil.RefLerp(ref result.up, ref currNode.up, ref nextNode.up, currRatio);
                }
                else
                {
                    result.position = currNode.position;
                    result.tangent = currNode.outTangent;
                    result.up = currNode.up;
                }
            }
        }

        /// <summary>
        /// prevNode・nextNode間のbezier曲線から適切な3D点を補間する。
        /// </summary>
        public BezierCurvePoint3D GetPoint(BezierCurveNode3D prevNode, BezierCurveNode3D nextNode, float ratio)
        {
            // Same result as RefGetPoint, but a new point is allocated and returned.
            BezierCurvePoint3D pointData = new BezierCurvePoint3D();
            RefCubicBezier(ref pointData.position, prevNode, nextNode, ratio);
            RefCubicBezierTangent(ref pointData.tangent, prevNode, nextNode, ratio);
            MathUtil.RefLerp(ref pointData.up, ref prevNode.up, ref nextNode.up, ratio);
            return pointData;
        }
        #endregion

        #region GetPoints
        /// <summary>
        /// startNodeを始点とした曲線の全3D点情報を取得する。
        /// </summary>
        public List<BezierCurvePoint3D> GetPoints(BezierCurveNode3D startNode, float step)
        {
            // Works on a rotated clone that starts at startNode, so this curve and its nodes are
            // not marked or removed by Move; the cloned nodes also start with isAutoDestruct
            // false. Returns null when startNode is not on the curve.
            BezierCurve3D tempCurve = GetReshuffledCurve(startNode);
            if (tempCurve != null)
            {
                if (tempCurve.isLoop)
                {
                    /// 終点に始点を加える（最後の判定に使用）
                    tempCurve.isLoop = false;
                    // A loop is opened and a copy of its head appended, so the walk ends back at
                    // the start point instead of circling forever.
                    tempCurve.AppendNode(tempCurve.head.Clone() as BezierCurveNode3D);
                }
                Vector3 startPos = tempCurve.head.position;
                BezierCurveNode3D prevNode = tempCurve.head;
                BezierCurveNode3D nextNode = tempCurve.GetNextNode(0);
                // The first sample is startNode's own point at ratio 0.
                BezierCurvePoint3D point = tempCurve.GetPoint(prevNode, nextNode, 0);
                float moveDist = 0;
                List<BezierCurvePoint3D> pointsData = new List<BezierCurvePoint3D>();
                pointsData.Add(point.Clone() as BezierCurvePoint3D);
                // Each Move advances by step along the arcs; the loop stops when Move reports that
                // it hit the open end.
                while (tempCurve.Move(step, startPos, ref point, ref prevNode, ref nextNode, ref moveDist))
                {
                    pointsData.Add(point.Clone() as BezierCurvePoint3D);
                }
                return pointsData;
            }
            return null;
        }
        #endregion

        #region simulate&move(クローラーなどのパスキットを作るときはこれらの関数は使わず、距離を直接指定して使ってください)
        /// <summary>
        /// posの位置を始点とした移動を想定し、localDist間移動した場合において、アクセスする必要があるノード群とノード間のratioを取得する。
        /// </summary>
        public List<BezierCurveNode3D> SimulateMove(float diff, Vector3 pos, BezierCurveNode3D prevNode, BezierCurveNode3D nextNode, float localDist)
        {
            // Returns the nodes crossed while moving diff from the given position, in crossing
            // order. Neither the curve nor its nodes are changed.
            List<BezierCurveNode3D> historyNodes = new List<BezierCurveNode3D>();
            float ratio;
            // If prevNode→nextNode is not a segment of this curve, the segment nearest pos is used
            // instead, and the offset is estimated as the chord ratio times the segment's arc
            // length. With no nodes, an empty list is returned.
            if ((!nodes.Contains(prevNode)) || (!nodes.Contains(nextNode)) || (!IsDirectionalConnected(prevNode, nextNode)))
            {
                ///ノードの指定が現在のカーブに属さないか不適切な場合
                float distToSeg;
                if (!GetNearestNodes(pos, out prevNode, out nextNode, out ratio, out distToSeg))
                {
                    return historyNodes;
                }
                localDist = ratio * prevNode.arcLengthToNext;
            }
            localDist += diff;
            bool isEnd = false;
            // A negative offset walks backwards. Each step records the node left behind and adds
            // the new segment's arc length; the walk stops at the head of an open curve.
            if (localDist < 0)
            {
                while (localDist < 0)
                {
                    BezierCurveNode3D beforeNode = GetPrevNode(prevNode);
                    if (beforeNode == null)
                    {
                        localDist = 0;
                        isEnd = true;
                        break;
                    }
                    historyNodes.Add(prevNode);
                    nextNode = prevNode;
                    prevNode = beforeNode;
                    localDist += prevNode.arcLengthToNext;
                }
            }
            else if (localDist > prevNode.arcLengthToNext)
            {
                // Example: prevNode's arc length is 2, localDist 1 and diff 4 give 5. Since 5 > 2,
                // 3 remains on the next segment and the old nextNode is recorded. If that
                // segment's arc length is 3, then 3 > 3 fails and the walk stops.
                while (localDist > prevNode.arcLengthToNext)
                {
                    BezierCurveNode3D afterNode = GetNextNode(nextNode);
                    if (afterNode == null)
                    {
                        localDist = prevNode.arcLengthToNext;
                        isEnd = true;
                        break;
                    }

                    localDist -= prevNode.arcLengthToNext;
                    historyNodes.Add(nextNode);
                    prevNode = nextNode;
                    nextNode = afterNode;
                }
            }
            ratio = Mathf.Clamp01(localDist / prevNode.arcLengthToNext);
            return historyNodes;
        }

        /// <summary>
        /// pos位置を始点としてベジェ曲線を進む。
        /// 終端に達していなければtrueを返す。
        /// </summary>
        public bool Move(float diff, Vector3 pos, ref BezierCurvePoint3D pointData, ref BezierCurveNode3D prevNode, ref BezierCurveNode3D nextNode, ref float localDist)
        {
            // Works like SimulateMove but writes prevNode, nextNode and localDist back through
            // ref, ready for the caller's next call. It also marks walked nodes as visited,
            // removes passed isAutoDestruct nodes and writes the point into pointData. localDist
            // is the distance from prevNode along its segment.
            localDist += diff;
            float ratio;
            bool isEnd = false;
            if (localDist < 0)
            {
                // Moving backwards, the node being left is marked visited before the walk starts.
                nextNode.hasVisited = true;
                while (localDist < 0)
                {
                    BezierCurveNode3D beforeNode = GetPrevNode(prevNode);
                    if (beforeNode == null)
                    {
                        localDist = 0;
                        isEnd = true;
                        break;
                    }
                    // An isAutoDestruct node is removed once it is behind the walker; RemoveNode
                    // relinks its neighbours and recomputes the length.
                    if (nextNode.isAutoDestruct)
                    {
                        RemoveNode(nextNode);
                    }
                    prevNode.hasVisited = true;
                    nextNode = prevNode;
                    prevNode = beforeNode;
                    localDist += prevNode.arcLengthToNext;
                }
            }
            else if (localDist > prevNode.arcLengthToNext)
            {
                // Moving forwards, the node being left is marked visited before the walk starts.
                prevNode.hasVisited = true;
                while (localDist > prevNode.arcLengthToNext)
                {
                    BezierCurveNode3D afterNode = GetNextNode(nextNode);
                    if (afterNode == null)
                    {
                        localDist = prevNode.arcLengthToNext;
                        isEnd = true;
                        break;
                    }
                    // The node is removed before its arcLengthToNext is subtracted; the removed
                    // object still holds that field, so the subtraction uses the segment just
                    // passed.
                    if (prevNode.isAutoDestruct)
                    {
                        RemoveNode(prevNode);
                    }
                    localDist -= prevNode.arcLengthToNext;
                    nextNode.hasVisited = true;
                    prevNode = nextNode;
                    nextNode = afterNode;
                }
            }
            // Example: prevNode's arc length is 2, localDist 1.5 and diff 1 give 2.5. The walk
            // subtracts 2, leaving 0.5, and the point is evaluated at 0.5 divided by the next
            // segment's arc length. Returns false when the walk was clamped at an open end.
            ratio = Mathf.Clamp01(localDist / prevNode.arcLengthToNext);
            RefGetPoint(pointData, prevNode, nextNode, ratio);
            return !isEnd;
        }

        /// <summary>
        /// 与えられた3D座標に最も近い区間のノードを取得し、区間上の比と区間までの最短距離を返す。
        /// </summary>
        public bool GetNearestNodes(Vector3 pos, out BezierCurveNode3D prevNode, out BezierCurveNode3D nextNode, out float ratio, out float distToSeg)
        {
            // Outputs are reset first, so every return path leaves them defined.
            prevNode = null;
            nextNode = null;
            ratio = 0;
            distToSeg = 0;
            if (nodes.Count == 0) { return false; }
            // With a single node, both outputs are that node, with ratio 0 and the straight
            // distance to it.
            if (nodes.Count == 1)
            {
                ///ノードが一つだけ登録されているなら比は全て一つめのノードに供給。
                prevNode = nodes[0];
                nextNode = nodes[0];
                ratio = 0;
                distToSeg = Vector3.Distance(pos, nodes[0].position);
            }
            else
            {
                ///最も近いノードを検出して、そのノードの前後のノードを検出して近い方を採用。
                int nearNodeIndex = GetNearestNodeIndex(pos);
                // The search starts from the nearest node, then compares the straight chords to
                // its predecessor and successor. The bezier shape is not consulted, so ratio is a
                // share of the chord, not of the arc.
                BezierCurveNode3D nearNode = nodes[nearNodeIndex];
                BezierCurveNode3D beforeNode = GetPrevNode(nearNodeIndex);
                BezierCurveNode3D afterNode = GetNextNode(nearNodeIndex);
                if (beforeNode != null && afterNode != null)
                {
                    float ratio_prevToNear, ratio_nearToNext;
                    float distToSeg_prevToNear = MathUtil.SqrDistanceToSegment(pos, beforeNode.position, nearNode.position, out ratio_prevToNear);
                    float distToSeg_nearToNext = MathUtil.SqrDistanceToSegment(pos, nearNode.position, afterNode.position, out ratio_nearToNext);

                    // A chord whose ratio lies in 0..1 is one that pos projects onto. When exactly
                    // one chord qualifies it wins; otherwise the smaller squared distance decides,
                    // and only the winner's distance is square-rooted.
                    if (IsRatioValid(ratio_prevToNear) == IsRatioValid(ratio_nearToNext))
                    {
                        if (distToSeg_prevToNear < distToSeg_nearToNext)
                        {
                            prevNode = beforeNode;
                            nextNode = nearNode;
                            distToSeg = Mathf.Sqrt(distToSeg_prevToNear);
                            ratio = Mathf.Clamp01(ratio_prevToNear);
                        }
                        else
                        {
                            prevNode = nearNode;
                            nextNode = afterNode;
                            distToSeg = Mathf.Sqrt(distToSeg_nearToNext);
                            ratio = Mathf.Clamp01(ratio_nearToNext);
                        }
                    }
                    else if (IsRatioValid(ratio_prevToNear))
                    {
                        prevNode = beforeNode;
                        nextNode = nearNode;
                        distToSeg = Mathf.Sqrt(distToSeg_prevToNear);
                        ratio = Mathf.Clamp01(ratio_prevToNear);
                    }
                    else
                    {
                        prevNode = nearNode;
                        nextNode = afterNode;
                        distToSeg = Mathf.Sqrt(distToSeg_nearToNext);
                        ratio = Mathf.Clamp01(ratio_nearToNext);
                    }
                    return true;
                }
                else if (beforeNode != null)
                {
                    // At an open end only one chord exists, so it is taken directly.
                    prevNode = beforeNode;
                    nextNode = nearNode;
                    float sqrDistToSeg = MathUtil.SqrDistanceToSegment(pos, prevNode.position, nextNode.position, out ratio);
                    distToSeg = Mathf.Sqrt(sqrDistToSeg);
                    return true;
                }
                else if (afterNode != null)
                {
                    prevNode = nearNode;
                    nextNode = afterNode;
                    float sqrDistToSeg = MathUtil.SqrDistanceToSegment(pos, prevNode.position, nextNode.position, out ratio);
                    distToSeg = Mathf.Sqrt(sqrDistToSeg);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region transform
        /// <summary>
        /// 中にあるノード全てを回転・移動させる。
        /// </summary>
        public void TransformCurve(BezierCurveNode3D pivot, Vector3 targetPosition)
        {
            // Keeps the pivot's orientation, so the curve is only translated until pivot lands on
            // targetPosition.
            TransformCurve(pivot, targetPosition, pivot.outTangent, pivot.up);
        }

        /// <summary>
        /// 中にあるノード全てを回転・移動させる。
        /// </summary>
        public void TransformCurve(BezierCurveNode3D pivot, Vector3 targetPosition, Vector3 targetOutTangent, Vector3 targetUp)
        {
            // Temporary GameObjects act as a rig. A parent sits at the pivot, oriented by its
            // tangent and up, and one child per node holds that node's pose; moving the parent
            // carries every child rigidly.
            GameObject helper = new GameObject();
            Transform helperTransform = helper.transform;
            helperTransform.position = pivot.position;
            helperTransform.rotation = Quaternion.LookRotation(pivot.outTangent, pivot.up);

            #region ヘルパーを子として追加
            List<GameObject> helpers = new List<GameObject>();
            for (int i = 0; i < nodes.Count; i++)
            {
                BezierCurveNode3D node = nodes[i];
                GameObject helperTemp = new GameObject();
                Transform helperTempTransform = helperTemp.transform;
                helperTempTransform.position = node.position;
                helperTempTransform.rotation = Quaternion.LookRotation(node.outTangent, node.up);
                // Assigning parent keeps the child's world pose, so each child stores its offset
                // from the pivot.
                helperTempTransform.parent = helperTransform;
                helpers.Add(helperTemp);
            }
            #endregion

            #region pivotを移動
            helperTransform.position = targetPosition;
            helperTransform.rotation = Quaternion.LookRotation(targetOutTangent, targetUp);
            #endregion

            #region 子を移動
            for (int i = 0; i < nodes.Count; i++)
            {
                Transform helperTempTransform = helpers[i].transform;
                // Each node takes its child's new world pose. forward and up are unit vectors, and
                // inTangent is set opposite outTangent, so any differing in/out directions are
                // replaced. Helpers are destroyed at once.
                nodes[i].position = helperTempTransform.position;
                nodes[i].outTangent = helperTempTransform.forward;
                nodes[i].inTangent = -nodes[i].outTangent;
                nodes[i].up = helperTempTransform.up;
                GameObject.DestroyImmediate(helpers[i]);
            }
            helpers.Clear();
            #endregion
            GameObject.DestroyImmediate(helper);
            // A rigid move keeps segment shapes, so the cached arc lengths are reused
            // (calculateLength false) and only control points are rebuilt.
            Recalculate(false);
        }
        #endregion

        #region curve maker
        /// <summary>
        /// 逆向き曲線を取得する。
        /// </summary>
        public BezierCurve3D GetReverseCurve()
        {
            // The clone is reversed and each node's in/out tangents are swapped, so outTangent
            // points along the new direction. Arc lengths were measured in the old direction, so
            // Recalculate(true) rebuilds them.
            BezierCurve3D reverseCurve = this.Clone() as BezierCurve3D;
            reverseCurve.nodes.Reverse();
            for (int i = 0; i < reverseCurve.nodes.Count; i++)
            {
                reverseCurve.nodes[i].SwapTangent();
            }
            reverseCurve.Recalculate(true);
            return reverseCurve;
        }

        /// <summary>
        /// 新しい始点を含む、再配置したデータを取得する。
        /// </summary>
        public BezierCurve3D GetReshuffledCurve(BezierCurveNode3D newHead)
        {
            if (!nodes.Contains(newHead)) { return null; }
            return GetReshuffledCurve(nodes.IndexOf(newHead));
        }

        /// <summary>
        /// 新しい始点を含む、再配置したデータを取得する。
        /// </summary>
        public BezierCurve3D GetReshuffledCurve(int newHeadIndex)
        {
            // Rotates a clone so that newHeadIndex comes first. Example: [A,B,C,D] with index 2
            // appends [A,B], then removes the first two, giving [C,D,A,B]. An index outside the
            // list throws from List.
            BezierCurve3D newCurve = this.Clone() as BezierCurve3D;
            BezierCurveNode3D head = newCurve.head;
            BezierCurveNode3D tail = newCurve.tail;
            BezierCurveNode3D newHead = newCurve.nodes[newHeadIndex];
            if (newCurve.head == newHead) { return newCurve; }
            ///頭にノードを挿入
            newCurve.nodes.AddRange(newCurve.nodes.GetRange(0, newHeadIndex));
            newCurve.nodes.RemoveRange(0, newHeadIndex);
            // An open curve has no D→A segment yet, so the old tail is linked to the old head. The
            // result stays open, with B as its new tail.
            if (!newCurve.isLoop)
            {
                tail.OnChangeNext(head);
                head.OnChangePrev(tail);
            }
            newCurve.CalculateLength();
            return newCurve;
        }

        /// <summary>
        /// 部分データを取得する。
        /// </summary>
        public BezierCurve3D GetSubCurve(BezierCurveNode3D newHead)
        {
            if (!nodes.Contains(newHead)) { return null; }
            return GetSubCurve(nodes.IndexOf(newHead));
        }

        /// <summary>
        /// 部分データを取得する。
        /// </summary>
        public BezierCurve3D GetSubCurve(int newHeadIndex)
        {
            // Drops the nodes before newHeadIndex from a clone. Example: 5 nodes with index 2 keep
            // the last three, and a loop then relinks the new tail to the new head. Index 0 keeps
            // all nodes.
            BezierCurve3D newCurve = this.Clone() as BezierCurve3D;
            ///以前のノードを切っていく
            newCurve.nodes.RemoveRange(0, newHeadIndex);
            if (newCurve.isLoop)
            {
                /// ループ情報のみ戻す
                newCurve.tail.OnChangeNext(newCurve.head);
                newCurve.head.OnChangePrev(newCurve.tail);
            }
            newCurve.CalculateLength();
            return newCurve;
        }

        /// <summary>
        /// 部分データを取得する。
        /// </summary>
        public BezierCurve3D GetSubCurve(BezierCurveNode3D newHead, int length)
        {
            if (!nodes.Contains(newHead)) { return null; }
            return GetSubCurve(nodes.IndexOf(newHead), length);
        }

        /// <summary>
        /// 部分データを取得する。
        /// </summary>
        public BezierCurve3D GetSubCurve(int newHeadIndex, int length)
        {
            // length counts nodes, not distance. When it covers every remaining node, the whole
            // rotated or trimmed curve is returned.
            if (isLoop)
            {
                if (length >= nodes.Count)
                {
                    return GetReshuffledCurve(newHeadIndex);
                }
            }
            else
            {
                if (length >= (nodes.Count - newHeadIndex))
                {
                    return GetSubCurve(newHeadIndex);
                }
            }
            // Example: a loop of 5 with index 3 and length 2 is rotated to [3,4,0,1,2], cut to
            // [3,4], and 4 is linked back to 3. An open curve rotates the same way, but the
            // wrapped nodes fall in the cut part.
            BezierCurve3D newCurve = GetReshuffledCurve(newHeadIndex);
            newCurve.nodes.RemoveRange(length, newCurve.nodes.Count - length);
            if (newCurve.isLoop && newCurve.tail != null)
            {
                /// ループ情報のみ戻す
                newCurve.tail.OnChangeNext(newCurve.head, true);
                newCurve.head.OnChangePrev(newCurve.tail);
            }
            newCurve.CalculateLength();
            return newCurve;
        }
        #endregion

        /// <summary>
        /// ノードの位置から接線を自動設定する。
        /// </summary>
        public void AutoSetTangent()
        {
            // Needs at least two nodes. Each tangent is the normalized direction from the previous
            // node to the next one; the ends of an open curve use one-sided differences, and a
            // loop wraps around. Example: nodes at (0,0,0), (1,0,0) and (1,1,0) give the middle
            // node (0.707,0.707,0). Control points are not refreshed here; call Recalculate
            // afterwards.
            if (!isLoop)
            {
                ///ループでない場合
                for (int i = 0; i < nodes.Count; i++)
                {
                    Vector3 tangent = Vector3.zero;
                    if (i == 0)
                    {
                        tangent = (nodes[i + 1].position - nodes[i].position).normalized;
                    }
                    else if (i == nodes.Count - 1)
                    {
                        tangent = (nodes[i].position - nodes[i - 1].position).normalized;
                    }
                    else
                    {
                        tangent = (nodes[i + 1].position - nodes[i - 1].position).normalized;
                    }
                    nodes[i].outTangent = tangent;
                    nodes[i].inTangent = -tangent;
                }
            }
            else
            {
                ///ループであるなら
                for (int i = 0; i < nodes.Count; i++)
                {
                    Vector3 tangent = Vector3.zero;
                    if (i == 0)
                    {
                        tangent = (nodes[i + 1].position - nodes[nodes.Count - 1].position).normalized;
                    }
                    else if (i == nodes.Count - 1)
                    {
                        tangent = (nodes[0].position - nodes[i - 1].position).normalized;
                    }
                    else
                    {
                        tangent = (nodes[i + 1].position - nodes[i - 1].position).normalized;
                    }
                    nodes[i].outTangent = tangent;
                    nodes[i].inTangent = -tangent;
                }
            }
        }

        /// <summary>
        /// ノードのTransform的な変化で良ければこの関数を呼ぶ。
        /// </summary>
        public void Recalculate(bool calculateLength = true)
        {
            // Each next node's inPosition is refreshed before OnChangeNext, because the arc length
            // integration there reads nextNode.inPosition. The loop branch needs at least one
            // node.
            for (int i = 0; i < nodes.Count - 1; i++)
            {
                nodes[i + 1].OnChangePrev(nodes[i]);
                nodes[i].OnChangeNext(nodes[i + 1], calculateLength);
            }
            if (isLoop)
            {
                head.OnChangePrev(tail);
                tail.OnChangeNext(head, calculateLength);
            }
            CalculateLength();
        }

        /// <summary>
        /// prevNode→nextNodeの方向に接続されているかどうか。
        /// </summary>
        public bool IsDirectionalConnected(BezierCurveNode3D prevNode, BezierCurveNode3D nextNode)
        {
            // On a loop this also accepts the tail→head pair.
            return GetNextNode(prevNode) == nextNode;
        }

        #region Utils
        /// <summary>
        /// pos(ワールド座標系)から見て最も近いノードのindexを呼び出す。
        /// </summary>
        int GetNearestNodeIndex(Vector3 pos)
        {
            // Linear scan by straight distance. On ties the lower index wins, and an empty list
            // yields 0.
            float shortestDist = float.MaxValue;
            int nodeIndex = 0;
            for (int i = 0; i < nodes.Count; i++)
            {
                float dist = Vector3.Distance(pos, nodes[i].position);
                if (dist < shortestDist)
                {
                    shortestDist = dist;
                    nodeIndex = i;
                }
            }
            return nodeIndex;
        }

        /// <summary>
        /// 값이 0~1 사이에 속해있는지를 체크.
        /// </summary>
        bool IsRatioValid(float ratio)
        {
            // Bounds are inclusive, so a projection exactly on a chord end counts as inside.
            return ratio >= 0 && ratio <= 1;
        }
        #endregion

        public void DebugDraw()
        {
        }

        #region cubic bezier utils
        /// <summary>
        /// prevNode・nextNode間のbezier補間曲線から点を取得する。
        /// </summary>
        public static Vector3 CubicBezier(BezierCurveNode3D prevNode, BezierCurveNode3D nextNode, float ratio)
        {
            // Control points are passed as prev position, prev outPosition, next position, next
            // inPosition, the same order OnChangeNext uses for arc lengths.
            return MathUtil.CubicBezier(
                prevNode.position,
                prevNode.outPosition,
                nextNode.position,
                nextNode.inPosition, ratio);
        }

        /// <summary>
        /// prevNode・nextNode間のbezier補間曲線から一次微分(tangent)を取得する。
        /// </summary>
        public static Vector3 CubicBezierTangent(BezierCurveNode3D prevNode, BezierCurveNode3D nextNode, float ratio, float step = 0.001f)
        {
            // step is forwarded unchanged to MathUtil.
            return MathUtil.CubicBezierTangent(
                prevNode.position,
                prevNode.outPosition,
                nextNode.position,
                nextNode.inPosition, ratio, step);
        }

        /// <summary>
        /// prevNode・nextNode間のbezier補間曲線から点を取得する。
        /// </summary>
        public static void RefCubicBezier(ref Vector3 result, BezierCurveNode3D prevNode, BezierCurveNode3D nextNode, float ratio)
        {
            // Node fields are passed by reference, so no Vector3 copies are made, and the result
            // is written in place.
            MathUtil.RefCubicBezier(ref result,
                ref prevNode.position,
                ref prevNode.outPosition,
                ref nextNode.position,
                ref nextNode.inPosition, ratio);
        }

        /// <summary>
        /// prevNode・nextNode間のbezier補間曲線から一次微分(tangent)を取得する。
        /// </summary>
        public static void RefCubicBezierTangent(ref Vector3 result, BezierCurveNode3D prevNode, BezierCurveNode3D nextNode, float ratio, float step = 0.001f)
        {
            MathUtil.RefCubicBezierTangent(ref result,
                ref prevNode.position,
                ref prevNode.outPosition,
                ref nextNode.position,
                ref nextNode.inPosition, ratio, step);
        }
        #endregion
    }
}
