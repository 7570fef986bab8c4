/*
 * Feeds per-joint world positions to every registered MaintActivity so they can drive models.
 * HaveDate is the entry point. It marks each joint valid or not and patches one-frame dropouts
 * from the previous call. It keeps an unsmoothed copy for GetBoneData, then runs the list through
 * LineDataControl's five-frame smoothing. Next it either passes the list through the native
 * weighted filter or hands it straight to the models. GetMaintActivitys must register models
 * first, because both play paths loop over MaintActivityArray. The last positions, last validity
 * and first flag are kept between calls, so each HaveDate depends on the call before it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;
using System.Linq;
using UnityEngine;
namespace ARDanceSDK
{
    public class AnimationMgr : MonoBehaviour
    {
        /// <summary>
        /// Reusable buffers for the filtered path, cleared at the start of each
        /// PlayAnimationByOptimizeData call.
        /// </summary>
        List<Vector3> posList = new List<Vector3>();
        List<float> tempArray = new List<float>();

        List<Vector3> BonesArray = new List<Vector3>();

        public static AnimationMgr Instance;

        /// <summary>
        /// Maps joint index to validity for the current call. SetMark uses Add, so the map must be
        /// cleared before it is filled again, or a duplicate key throws.
        /// </summary>
        Dictionary<int, bool> trueDate = new Dictionary<int, bool>();

        private List<Vector3> LastBonesArrayToWorld = new List<Vector3>();
        private Dictionary<int, bool> lastTrueDate = new Dictionary<int, bool>();
        /// <summary>
        /// Stays true until the first HaveDate finishes. It skips the dropout patch, because
        /// lastTrueDate is still empty then and indexing it would throw.
        /// </summary>
        private bool first = true;

        #region //骨骼点数据加权滤波
        /// <summary>
        /// Takes flattened x,y,z floats and writes filtered values into result; the caller
        /// allocates result.
        /// </summary>
        [DllImport("actionfliter", EntryPoint = "ActionDataFliter")]
        public extern static int ActionDataFliter(float[] frame, float[] result);

        [DllImport("actionfliter", EntryPoint = "SetWeightIndex")]
        public extern static void SetWeightIndex(int value);
        #endregion

        /// <summary>
        /// 是否获取人体盆腔位置（骨骼点）
        /// </summary>
        public bool IsEvalPelvisPosition
        {
            get { return isEvalPelvisPosition; }
            set { isEvalPelvisPosition = value; }
        }
        private bool isEvalPelvisPosition = false;

        /// <summary>
        /// 设置模型的显示位置
        /// </summary>
        public Vector3 OffsetPos
        {
            get { return offsetPos; }
            set { offsetPos = value; }
        }
        private Vector3 offsetPos = Vector3.zero;

        private void Awake()
        {
            Instance = this;
        }


        void Start()
        {
           
            ///如果是Android平台的，设置加权系数为3
            if (Application.platform == RuntimePlatform.Android)
            {
                // Weight 3 is set only on Android; other platforms keep whatever weight the native
                // library starts with.
                SetWeightIndexOpen(3);
            }
        }


        List<MaintActivity> MaintActivityArray = new List<MaintActivity>();

        /// <summary>
        /// 获取回放的脚本
        /// </summary>
        /// <param name="maintActivitys"></param>
        public void GetMaintActivitys(MaintActivity[] maintActivitys)
        {
            // Replaces the registered models rather than appending to them.
            MaintActivityArray.Clear();
            for (int i = 0; i < maintActivitys.Length; i++)
            {
                MaintActivityArray.Add(maintActivitys[i]);
            }
        }
        /// <summary>
        /// 初始化骨骼
        /// </summary>
        /// <param name="ma"></param>
        public void InitBoneEntryStart(MaintActivity ma)
        {
            if (ma == null)
                return;
            ma.IniBoneEntry();
        }

        /// <summary>
        /// 矫正头部和身体的角度（MVN用）
        /// </summary>
        /// <param name="ma"></param>
        /// <param name="headAngle"></param>
        /// <param name="PelvisAngle"></param>
        public void CorrectRotationOfHeadAndBody(MaintActivity ma, float headAngle =-10, float PelvisAngle = 0)
        {
            if (ma == null)
                return;
            ma.addHeadAnglesX = headAngle;
            ma.addPelvisAngles = PelvisAngle;
        }

        /// <summary>
		/// 设置模型类型
		/// </summary>
		/// <param name="ma"></param>
		/// <param name="modelType"></param>
        public void SetModeType(MaintActivity ma, ModelType modelType = ModelType.OldModel)
        {
            if (ma == null)
                return;
            ma.modelType = modelType;
        }

        /// <summary>
        /// 不经过滤波，直接使用数据来控制模型
        /// </summary>
        /// <param name="bodyArray"></param>
        private void PlayAnimation(Vector3[] bodyArray)
        {
            for (int i = 0; i < MaintActivityArray.Count; i++)
            {
                MaintActivityArray[i].updataData(bodyArray);
            }


        }
		/// <summary>
		/// 如果没有使用串口的数据，可以手动调用该函数，传入当前骨骼点的世界坐标信息和数据是否有效
		/// </summary>
		/// <param name="BonesArrayToWorld">The bones array to world.骨骼点的世界坐标信息</param>
		/// <param name="is3DValue">Is3 D value.数据是否有效</param>
        public void HaveDate(List<Vector3> BonesArrayToWorld, List<bool> is3DValue,bool ISsmoothing=true)
        {

            trueDate.Clear();
            BonesArrayToWorldOpen.Clear();
            for (int i = 0; i < BonesArrayToWorld.Count; i++)
            {
                SetMark(BonesArrayToWorld[i],is3DValue[i], i);
            }
            // A joint that is invalid now but was valid last frame reuses last frame's position
            // and stays marked invalid. It fills only one frame, because a joint that is invalid
            // twice in a row has lastTrueDate false.
            if (!first)
                for (int i = 0; i < BonesArrayToWorld.Count; i++)
                {
                    if (!trueDate[i] && lastTrueDate[i]) 
                    {
                        BonesArrayToWorld[i] = LastBonesArrayToWorld[i];
                    }
                }
            first = false;
            
            for (int i = 0; i < BonesArrayToWorld.Count; i++)
            {
                BonesArrayToWorldOpen.Add(BonesArrayToWorld[i]);
            }

            // Both branches smooth across frames; true adds the native weighted filter on top,
            // false sends the line-smoothed data directly.
            if (ISsmoothing)
            {
                List<Vector3> tempList = LineDataControl.LineSmoothControl(BonesArrayToWorld);
                PlayAnimationByOptimizeData(tempList.ToArray());
            }
            else
            {
                List<Vector3> tempList = LineDataControl.LineSmoothControl(BonesArrayToWorld);
                PlayAnimation(tempList.ToArray());
            }

            // Saves this call's patched positions and validity for the next call;
            // trueDate.Values.Count equals the joint count.
            lastTrueDate.Clear();
            LastBonesArrayToWorld.Clear();
            for (int i = 0; i < trueDate.Values.Count; i++)
            {
                LastBonesArrayToWorld.Add(BonesArrayToWorld[i]);
                lastTrueDate.Add(i, trueDate[i]);
            }
        }
        /// <summary>
        /// A joint counts as valid only if is3DValid is true and none of x, y or z is exactly 0.
        /// For example, (0.3, 0, 1.2) is invalid even with the flag set. count is the joint index
        /// used as the key.
        /// </summary>
        public void SetMark(Vector3 positionInWorldSpace, bool is3DValid, int count)
        {
            if (positionInWorldSpace.x != 0 && positionInWorldSpace.y != 0 && positionInWorldSpace.z != 0 && is3DValid)
            {
                trueDate.Add(count, true);
            }
            else
            {
                trueDate.Add(count, false);
            }
        }

        /// <summary>
        /// 经过滤波后S的模型控制
        /// </summary>
        /// <param name="bodyArray"></param>
        private void PlayAnimationByOptimizeData(Vector3[] bodyArray)
        {
            posList.Clear();
            tempArray.Clear();
            // 45 floats hold 15 joints × 3, so the filtered output is always 15 positions,
            // whatever the input count.
            float[] storeData = new float[45];
            for (int i = 0; i < bodyArray.Length; i++)
            {
                tempArray.Add(bodyArray[i].x);
                tempArray.Add(bodyArray[i].y);
                tempArray.Add(bodyArray[i].z);
            }

            ActionDataFliter(tempArray.ToArray(), storeData);

            for (int i = 0; i < storeData.Length; i++)
            {
                // Indices 2, 5, 8 … close a triple; for example, i = 5 builds a Vector3 from
                // storeData[3], [4] and [5].
                if ((i + 1) % 3 == 0)
                {
                    posList.Add(new Vector3(storeData[i - 2], storeData[i - 1], storeData[i]));
                }
            }

            for (int i = 0; i < MaintActivityArray.Count; i++)
            {
                MaintActivityArray[i].updataData(posList.ToArray());
            }
        }

        /// <summary>
        /// 获取模型（骨骼点）当前位置和数据的偏移量
        /// </summary>
        /// <param name="DataPos"></param>
        /// <param name="modelPos"></param>
        public void SetOffsetPos(Vector3 DataPos, Vector3 modelPos)
        {
            // Example: model at (1,0,2) and data at (0.5,0,1) give an offset of (0.5,0,1). This
            // class only stores the value and exposes it through OffsetPos.
            offsetPos = modelPos - DataPos;
        }

        public List<Vector3> BonesArrayToWorldOpen
        {
            get { return bonesArrayToWorldOpen; }
            set { bonesArrayToWorldOpen = value; }
        }
        private List<Vector3> bonesArrayToWorldOpen = new List<Vector3>();
        /// <summary>
        /// 获取骨骼点的转换数据
        /// </summary>
        /// <returns></returns>
        public List<Vector3> GetBoneData()
        {
            // Returns null when fewer than 13 joints were recorded, including before the first
            // HaveDate, so callers must check for null.
            if (BonesArrayToWorldOpen.Count < 13)
            {
                return null;
            }
            return BonesArrayToWorldOpen;
        }

        #region //骨骼点数据加权滤波
        /// <summary>
        /// 设置加权系数
        /// </summary>
        /// <param name="value"></param>
        public void SetWeightIndexOpen(int value)
        {
            SetWeightIndex(value);
        }
        #endregion
    }
}
