/*
 * Tracks each finger from start to end and turns finished touches into flick and tap results.
 * RecordStart creates a TouchRecord keyed by finger id (replacing any existing one), Record feeds
 * later samples into it, and RecordEnd adds the final sample, classifies the gesture and removes
 * the record. Record and RecordEnd ignore ids RecordStart has not registered, and RecordEnd then
 * returns an empty list.
 */
using System.Collections.Generic;
using UnityEngine;


namespace TelmeLor.Framework
{
    /// <summary>
    /// param holds a FlickInfo for OnFlick results and the ending UniTouch for OnTap results.
    /// </summary>
    public class TouchRecordAnalyzeResult
    {
        public TouchEventType    type;
        public object            param;
        public LazyList<ITouchable> listeners;
    }
    
    /// <summary>
    /// 用於紀錄Touch資料, 會依照 touch資料 分析後發送TouchEvent
    /// </summary>
    public class TouchRecordAnalyzer
    {

        class TouchRecord
        {
            public  int             fingerID;
            public  float           queueTime;
            public  float           totalTime;
            /// <summary>
            /// Time spanned by the queued samples: the sum of deltaTime over every sample after the
            /// oldest one, because the oldest sample's own deltaTime lies before the window.
            /// </summary>
            public  float           queueTotalTime;
            public  Vector2         startPos;
            public  Vector2         endPos;
            public  HashSet<ITouchable>  listenerSet;
            public  float           speed;
            private Queue<UniTouch> touchQueue;

            public TouchRecord(int fingerID, float queueTime)
            {
                this.fingerID  = fingerID;
                this.queueTime = queueTime;
                this.touchQueue = new Queue<UniTouch>();
                this.listenerSet = new HashSet<ITouchable>();
                this.totalTime = 0.0f;
                this.queueTotalTime = 0.0f;
                this.speed = 0.0f;
            }
            

            public void Record(UniTouch touch, LazyList<ITouchable> listeners)
            {
                endPos = touch.position;

                if (touchQueue.Count == 0)
                {
                    startPos = touch.position;
                    totalTime = 0.0f;
                    queueTotalTime = 0.0f;
                }
                else
                {
                    totalTime += touch.deltaTime;
                    queueTotalTime += touch.deltaTime;
                }
                
                touchQueue.Enqueue(touch);
                // Drops the oldest samples while the window exceeds queueTime, always keeping at
                // least one. Example: with samples A B C D and deltaTime 0.2 each, the span is
                // 0.6, so A is dropped and B's 0.2 is subtracted, leaving 0.4 from B to D.
                while (queueTotalTime > queueTime && touchQueue.Count > 1)
                {
                    touchQueue.Dequeue();
                    queueTotalTime -= touchQueue.Peek().deltaTime;
                }

                //Touch應該要經過的Listener總和
                listenerSet.UnionWith(listeners.buffer);
                    
                // Speed is the straight-line distance from the oldest kept sample to the newest,
                // divided by the window; for example, 150 units in 0.4 s gives 375. With a zero
                // window the previous speed is kept, which is 0 for a fresh record.
                if (queueTotalTime > 0f)
                {
                    speed = Vector2.Distance(endPos, touchQueue.Peek().position) / queueTotalTime;
                }
            }
            
            public Vector2 Direction
            {
                get
                {
                    if (touchQueue.Count > 0)
                    {
                        return (endPos - touchQueue.Peek().position).normalized;
                    }
                    else
                    {
                        return Vector2.zero;
                    }
                }
            }

            public float TotalDistance
            {
                get { return Vector2.Distance(startPos, endPos); }
            }
        }

        /// <summary>
        /// Times are in deltaTime seconds and distances in UniTouch.position units.
        /// flickMinSpeedInch is in inches per second and is scaled by ppi.
        /// </summary>
        private const float                          touchRecordQueueTime = 0.5f;
        private const float                          flickMinSpeed        = 200.0f;
        private const float                          flickMinSpeedInch    = 0.9f;
        private const float                          tapMaxDist           = 30.0f;
        private const float                          tapMaxTime           = 0.4f;

        private Dictionary<int, TouchRecord> touchRecordDic;
        
        /* Public Method */
        public TouchRecordAnalyzer()
        {
            this.touchRecordDic = new Dictionary<int, TouchRecord>();
        }

        public void RecordStart(UniTouch touch, LazyList<ITouchable> listeners)
        {
            TouchRecord record = new TouchRecord(touch.fingerId, touchRecordQueueTime);
            record.Record(touch, listeners);
            touchRecordDic[touch.fingerId] = record;
        }

        public void Record(UniTouch touch, LazyList<ITouchable> listeners)
        {
            TouchRecord record = null;
            if (touchRecordDic.TryGetValue(touch.fingerId, out record))
            {
                record.Record(touch, listeners);
            }
        }

        public List<TouchRecordAnalyzeResult> RecordEnd(UniTouch touch, LazyList<ITouchable> listeners, float ppi)
        {
            List<TouchRecordAnalyzeResult> result = new List<TouchRecordAnalyzeResult>();
            TouchRecord            record = null;
            
            if (touchRecordDic.TryGetValue(touch.fingerId, out record))
            {
                record.Record(touch, listeners);
                // With a known ppi the threshold is 0.9 inches per second; for example, ppi 400
                // gives 360. With ppi 0 or below, the fixed threshold of 200 is used.
                bool isFlicked      = ppi > 0.0f ? record.speed >= flickMinSpeedInch * ppi : record.speed >= flickMinSpeed;
                // Both tests can pass; the flick result is then added first and the tap second.
                bool isTap = record.totalTime < tapMaxTime && record.TotalDistance < tapMaxDist;

                if (isFlicked)
                {
                    // The flick goes to every listener the touch collected over its whole life,
                    // while the tap below goes only to those passed to this call.
                    result.Add(new TouchRecordAnalyzeResult()
                    {
                        type = TouchEventType.OnFlick,
                        param = new FlickInfo()
                        {
                            fingeId = record.fingerID,
                            speed = record.speed,
                            direction = record.Direction,
                            startPos = record.startPos,
                            endPos = record.endPos,
                            type = touch.type,
                            controllerNum = touch.controllerNum,
                        },
                        listeners = new LazyList<ITouchable>(record.listenerSet),
                    });
                }

                if (isTap)
                {
                    result.Add(new TouchRecordAnalyzeResult()
                    {
                        type = TouchEventType.OnTap,
                        param = touch,
                        listeners = listeners,
                    });
                }
                
                touchRecordDic.Remove(touch.fingerId);
            }

            return result;
        }
    }
}
