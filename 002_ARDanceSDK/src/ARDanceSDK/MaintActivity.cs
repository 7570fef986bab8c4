using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ARDanceSDK
{
	public enum ModelType
	{
		yoyoModel = 0,
		OldModel = 1
	}

	public class BoneEntry
	{
		public int jointStartIndex;
		public int jointStartIndexSecondary;
		public int jointEndIndex;
		public Quaternion originalWorldOrientation;
		public Quaternion originalLocalOrientation;
		public Vector3 originalWorldDirection;
		public Vector3 originalSecondaryWorldDirection;

		public BoneEntry (int start, int end)
		{
			jointStartIndex = start;
			jointStartIndexSecondary = -1;
			jointEndIndex = end;

			originalWorldOrientation = Quaternion.identity;
			originalLocalOrientation = Quaternion.identity;
			originalWorldDirection = Vector3.zero;
			originalSecondaryWorldDirection = Vector3.zero;
		}

		public BoneEntry (int start0, int start1, int end)
		{
			jointStartIndex = start0;
			jointStartIndexSecondary = start1;
			jointEndIndex = end;
			
			originalWorldOrientation = Quaternion.identity;
			originalLocalOrientation = Quaternion.identity;
			originalWorldDirection = Vector3.zero;
			originalSecondaryWorldDirection = Vector3.zero;
		}

	}

	public enum BoneName
	{
		Head_Top,
		Neck,
		Right_Shoulder,
		Right_Elbow,
		Right_Wrist,
		Left_Shoulder,
		Left_Elbow,
		Left_Wrist,
		Right_Hip,
		Right_Knee,
		Right_Ankle,
		Left_Hip,
		Left_Knee,
		Left_Ankle,
		Body_Center,
		Body_End
	}

	public class MaintActivity : MonoBehaviour
	{
		private bool firstPlay=false;
		private Quaternion initRotation=Quaternion.identity;

		private GameObject modleObj;
		Hashtable boneMap = new Hashtable ();
		public ModelType modelType = ModelType.OldModel;
		Transform node;

		[Range(-20,20)]
		public float addHeadAnglesX = -10;
		[Range(-60,60)]
		public float addPelvisAngles = 0;

		private Dictionary<BoneName, string> _BoneName = new Dictionary<BoneName, string> ();
		private Dictionary<string, Transform> _Bone = new Dictionary<string, Transform> ();

		private Transform m_transPelvis;

		void Start ()
		{
            #if UNITY_EDITOR
			IniBoneEntry ();
            #endif
			InitBoneName ();
		}
		public static Vector3 init;
		public void IniBoneEntry()
		{
			switch (modelType) {
			case ModelType.yoyoModel:
				initializeYoYoModel ();
				break;

			case ModelType.OldModel:
			default:
				initializeOldModel ();
				break;
			}
			modleObj = SearchInDescendent (this.transform, "Hip").gameObject;
		}

		void Update ()
		{
		}

		private void initializeOldModel ()
		{
			if (modelType != ModelType.OldModel)
				return; 

			boneMap.Add ("Neck", new BoneEntry (1, 0));

			boneMap.Add ("RightArm", new BoneEntry (2, 3));
			boneMap.Add ("RightForeArm", new BoneEntry (3, 4));

			boneMap.Add ("LeftArm", new BoneEntry (5, 6));
			boneMap.Add ("LeftForeArm", new BoneEntry (6, 7));

			boneMap.Add ("RightUpLeg", new BoneEntry (8, 9));
			boneMap.Add ("RightLeg", new BoneEntry (9, 10));

			boneMap.Add ("LeftUpLeg", new BoneEntry (11, 12));
			boneMap.Add ("LeftLeg", new BoneEntry (12, 13));

			//此处采用双节点捕获方式
			boneMap.Add ("Spine1", new BoneEntry (14, 1));
			boneMap.Add ("Pelvis", new BoneEntry (8, 11));

			node = SearchInDescendent (this.transform, "Pelvis");
			updateInitialOrientations (node);
		}


		private void initializeYoYoModel ()
		{
			if (modelType != ModelType.yoyoModel)
				return; 
			
			boneMap.Add ("Neck", new BoneEntry (1, 0));
			
			boneMap.Add ("RightArm", new BoneEntry (2, 3));
			boneMap.Add ("RightForeArm", new BoneEntry (3, 4));
			
			boneMap.Add ("LeftArm", new BoneEntry (5, 6));
			boneMap.Add ("LeftForeArm", new BoneEntry (6, 7));
			
			boneMap.Add ("RightUpLeg", new BoneEntry (8, 9));
			boneMap.Add ("RightLeg", new BoneEntry (9, 10));
			
			boneMap.Add ("LeftUpLeg", new BoneEntry (11, 12));
			boneMap.Add ("LeftLeg", new BoneEntry (12, 13));

			//此处采用双节点捕获方式
			boneMap.Add ("Spine1", new BoneEntry (14, 1));
			boneMap.Add ("Pelvis", new BoneEntry (11, 8));
			
			node = SearchInDescendent (this.transform, "Pelvis");
			updateInitialOrientations (node);

		}

		private void InitBoneName ()
		{
			_BoneName.Add (BoneName.Head_Top, "Head");
			_BoneName.Add (BoneName.Neck, "Neck");


			_BoneName.Add (BoneName.Right_Shoulder, "RightArm");
			_BoneName.Add (BoneName.Right_Elbow, "RightForeArm");
			_BoneName.Add (BoneName.Right_Wrist, "RightHand");

			_BoneName.Add (BoneName.Left_Shoulder, "LeftArm");
			_BoneName.Add (BoneName.Left_Elbow, "LeftForeArm");
			_BoneName.Add (BoneName.Left_Wrist, "LeftHand");

			_BoneName.Add (BoneName.Right_Hip, "RightUpLeg");
			_BoneName.Add (BoneName.Right_Knee, "RightLeg");
			_BoneName.Add (BoneName.Right_Ankle, "RightFoot");

			_BoneName.Add (BoneName.Left_Hip, "LeftUpLeg");
			_BoneName.Add (BoneName.Left_Knee, "LeftLeg");
			_BoneName.Add (BoneName.Left_Ankle, "LeftFoot");

			_BoneName.Add (BoneName.Body_Center, "Pelvis");

		}

		//至关重要！！！
		public void updateInitialOrientations (Transform bone)
		{

			String boneName = bone.name.Trim ();
			BoneEntry entry = boneMap [boneName] as BoneEntry;

			if (entry != null) {

				entry.originalWorldOrientation = bone.rotation;
				entry.originalLocalOrientation = bone.localRotation;

				Transform child = bone.GetChild (0);
				Vector3 dir = child.position - bone.position;
				entry.originalWorldDirection = dir.normalized;
				_Bone.Add (boneName, bone);
			}

			if (bone == null)
				return;
		
			int numKids = bone.childCount;
			if (numKids < 1)
				return;
			for (int i = 0; i < numKids; i++)
				updateInitialOrientations (bone.GetChild (i));
		}


		public void updataData (Vector3[] dataArray)
		{
			updateBones (node, dataArray, modleObj.transform.localRotation, 0.0f);

			if ((Application.platform == RuntimePlatform.OSXEditor) || (Application.platform == RuntimePlatform.WindowsEditor)) {
				EvalPelvisPositionEditor (dataArray);
			} else {
				if (AnimationMgr.Instance.IsEvalPelvisPosition) {
					EvalPelvisPositionEditor (dataArray);
				} else {
					EvalPelvisPositionEditorNoOffset(dataArray);
				}
			}
		}

		//此处只调整腿部姿态
		void AdjustLegPose (Vector3[] dataArray, float fKneeDistFactor = 1.0f)
		{
			Vector3 hipHeadLeft = dataArray [8];
			Vector3 hipHeadRight = dataArray [11];
			Vector3 knee1 = dataArray [9];
			Vector3 knee2 = dataArray [12];
			float distHips = (hipHeadLeft - hipHeadRight).magnitude;
			Vector3 kneeDist = knee1 - knee2;
			float distKnees = kneeDist.magnitude * fKneeDistFactor;
			if (distKnees < distHips) {
				float distOffset = (distHips - distKnees) * 0.5f;
				Vector3 vOffset = kneeDist.normalized * distOffset;
				Vector3 newKnee2 = knee2 - vOffset;
				Vector3 newKnee1 = knee1 + vOffset;
				Vector3 hipDir = knee2 - hipHeadRight;
				Vector3 newHipDir = newKnee2 - hipHeadRight;
				Vector3 hip1Dir = knee1 - hipHeadLeft;
				Vector3 newHip1Dir = newKnee1 - hipHeadLeft;
				Quaternion hQuat = Quaternion.FromToRotation (hipDir, newHipDir);
				Quaternion h1Quat = Quaternion.FromToRotation (hip1Dir, newHip1Dir);
				Matrix4x4 hMat = Matrix4x4.Rotate (hQuat);
				Matrix4x4 h1Mat = Matrix4x4.Rotate (h1Quat);
				Vector3 foot1 = dataArray [13];
				Vector3 foot2 = dataArray [10];
				Vector3 footVec = foot1 - hipHeadRight;
				Vector3 newFootVec = hMat.MultiplyVector (footVec);
				Vector3 foot2Vec = foot2 - hipHeadLeft;
				Vector3 newFoot2Vec = h1Mat.MultiplyVector (foot2Vec);
				dataArray [13] = newFootVec + hipHeadRight;
				dataArray [10] = newFoot2Vec + hipHeadLeft;
				dataArray [12] = newKnee2;
				dataArray [9] = newKnee1;
			}
		}

		private bool isfirst=true;

		private Vector3 initPos=Vector3.zero;
		public void EvalPelvisPositionEditor (Vector3[] dataArray)
		{
			if (isfirst) {
				initPos=dataArray[14];
				isfirst=false;
			}

			Vector3 offset = this.transform.position -initPos;
			node.position = new Vector3 (dataArray [14].x+offset.x, node.transform.position.y, dataArray [14].z+offset.z);
			
		}

		public void EvalPelvisPositionEditorNoOffset (Vector3[] dataArray)
		{
			node.position = new Vector3 (dataArray [14].x, node.transform.position.y, dataArray [14].z);
		}

		Quaternion normalOperation (Vector3 start, Vector3 end, BoneEntry entry, float degreeTurning)
		{
			Vector3 dir = end - start;
			Vector3 newDir = dir.normalized;
			Quaternion dataRot3 = Quaternion.AngleAxis (degreeTurning, Vector3.up);
			Vector3 currrentDir3 = dataRot3 * entry.originalWorldDirection;
			Quaternion targetRot = Quaternion.FromToRotation (currrentDir3, newDir);
			targetRot *= dataRot3;
			return targetRot * entry.originalWorldOrientation;
		}

		Quaternion tripleOperation (Vector3[] bodyDate, Vector3 start, Vector3 second, Vector3 end, BoneEntry entry, ref float degreeTurning)
		{
			Vector3 middle = (start + second) * 0.5f;
			Vector3 targetVec = end - middle;
			Vector3 newDir3 = targetVec.normalized;
			Vector3 newDir4 = second - start;
			float angle2 = (float)(Mathf.Atan2 (newDir4.x, newDir4.z) - Mathf.PI / 2.0);
			angle2 = Mathf.Rad2Deg * angle2;
			degreeTurning = angle2;

			Quaternion dataRot4 = Quaternion.AngleAxis (angle2, Vector3.up);
			Quaternion targetRot = dataRot4 * entry.originalWorldOrientation;
	
			return targetRot;
		}


		void doPelvisControl (Vector3[] bodyDate, Transform bone, BoneEntry entry, Quaternion parent, out float degreeTurning)
		{
			float dirX = bodyDate [entry.jointEndIndex].x - bodyDate [entry.jointStartIndex].x;
			float dirZ = bodyDate [entry.jointEndIndex].z - bodyDate [entry.jointStartIndex].z;
			float degree = (float)(Mathf.Atan2 (dirX, dirZ) - Mathf.PI / 2.0);
			degree = Mathf.Rad2Deg * degree + addPelvisAngles;

			degreeTurning = degree;

			Quaternion reverseParent = Quaternion.Inverse (parent);
			Vector3 parentUp = reverseParent * Vector3.up;

			bone.localRotation = Quaternion.AngleAxis (degree, parentUp);
		}


		void updateBones (Transform bone, Vector3[] bodyDate, Quaternion parentWorldOrientation, float degreeTurning)
		{
			string boneName = bone.name.Trim ();

			BoneEntry entry = boneMap [boneName] as BoneEntry;

			Quaternion thisWorldOrientation = Quaternion.identity;
			if (entry != null && !boneName.Contains ("Pelvis")) {
				//operate

				int _startIndex = entry.jointStartIndex;
				int _startIndexSecondary = entry.jointStartIndexSecondary;
				int _jointEndIndex = entry.jointEndIndex;


				Vector3 start = bodyDate [_startIndex];
				Vector3 end = bodyDate [_jointEndIndex];

				Quaternion targetRot3 = Quaternion.identity;

				if (_startIndexSecondary >= 0) {
					Vector3 second = bodyDate [_startIndexSecondary];

					targetRot3 = tripleOperation (bodyDate, start, second, end, entry, ref degreeTurning);

				} else {
					targetRot3 = normalOperation (start, end, entry, degreeTurning);
				}



				Quaternion dataWorldRot = Quaternion.Inverse (parentWorldOrientation) * targetRot3;

				if (boneName.Equals (_BoneName [BoneName.Neck])) {
					dataWorldRot *= AddEulerAngles (addHeadAnglesX, 0, 0);
					dataWorldRot = LimitRotationBone (entry, dataWorldRot, "X", 15f, -40f);
					dataWorldRot = LimitRotationBone (entry, dataWorldRot, "Y", 20, -20);
					dataWorldRot = LimitRotationBone (entry, dataWorldRot, "Z", 20, -20);
				}

				bone.localRotation = Quaternion.Slerp (bone.localRotation, dataWorldRot, Time.deltaTime * 10);
			}


			if (entry != null && boneName.Contains ("Pelvis")) {
				//操作躯干
				doPelvisControl (bodyDate, bone, entry, parentWorldOrientation, out  degreeTurning);

			}

			thisWorldOrientation = parentWorldOrientation * bone.localRotation;

			if (bone == null)
				return;
			int numKids = bone.childCount;
			if (numKids < 1)
				return;
			for (int i = 0; i < numKids; i++)
				updateBones (bone.GetChild (i), bodyDate, thisWorldOrientation, degreeTurning);

		}

		Quaternion AddEulerAngles (float _x, float _y, float _z)
		{
			return Quaternion.Euler (_x, _y, _z);
		}

		public Quaternion LimitRotationBone (BoneEntry entry, Quaternion rot, string AxleName, float f_ZhengRotationLimite, float f_FuRotationLimite)
		{
			f_FuRotationLimite = 360 + f_FuRotationLimite;
			if (entry == null) {
				return Quaternion.identity;
			}

			Vector3 dir = rot.eulerAngles;
			Vector3 ini = entry.originalLocalOrientation.eulerAngles;

			switch (AxleName) {
			case "X":
				float x = rot.eulerAngles.x - entry.originalLocalOrientation.eulerAngles.x;
				if (x < 0) {
					x = x + 360f;
				}
				if ((x >= 0 && x <= f_ZhengRotationLimite) || (x >= f_FuRotationLimite && x < 360f)) {

				} else {
					//正限制或者负限制靠近限制值的那个
					if(x<180)
						x=f_ZhengRotationLimite;
					else
						x=f_FuRotationLimite;
					return Quaternion.Euler (ini.x + x, dir.y, dir.z);
				}
			
			break;
			case "Y":
				float y = rot.eulerAngles.y - entry.originalLocalOrientation.eulerAngles.y;
				if (y < 0) {
					y = y + 360f;
				}
				if ((y >= 0 && y <= f_ZhengRotationLimite) || (y >= f_FuRotationLimite && y < 360f)) {
					
				} else {
					//正限制或者负限制靠近限制值的那个
					if(y<180)
						y=f_ZhengRotationLimite;
					else
						y=f_FuRotationLimite;
					return Quaternion.Euler (dir.x, ini.y + y, dir.z);
				}

			break;
			case "Z":
				float z = rot.eulerAngles.z - entry.originalLocalOrientation.eulerAngles.z;
				if (z < 0) {
					z = z + 360f;
				}
				if ((z >= 0 && z <= f_ZhengRotationLimite) || (z >= f_FuRotationLimite && z < 360f)) {
					
				} else {
					//正限制或者负限制靠近限制值的那个
					if(z<180)
						z=f_ZhengRotationLimite;
					else
						z=f_FuRotationLimite;
					return Quaternion.Euler (dir.x, dir.y, ini.z + z);
				}

			break;
			default:
				break;
			}

			return rot;

		}

		public Transform SearchInDescendent (Transform transRoot, string strName)
		{
			for (int i = 0; i < transRoot.childCount; i++) {
				Transform trans = transRoot.GetChild (i);

				if (trans.name == strName)
					return trans;

				Transform transFind = SearchInDescendent (trans, strName);

				if (transFind != null)
					return transFind;
			}

			return null;
		}

		float GetEulerAngles (Vector3 v1, Vector3 v2)
		{
			return Mathf.Acos (Vector3.Dot (v1, v2)) * Mathf.Rad2Deg;
		}

		Quaternion NewLimitRotationBone (BoneEntry entry, Quaternion rot, string AxleName, float Min,float Max)
		{

			if (entry == null) {
				return Quaternion.identity;
			}


			Vector3 dir = rot.eulerAngles;
			Vector3 ini = entry.originalLocalOrientation.eulerAngles;
			
			switch (AxleName) {
			case "X":
				float x = rot.eulerAngles.x - entry.originalLocalOrientation.eulerAngles.x;
				x=ClampAngle(x,Min,Max);

				return Quaternion.Euler (ini.x+x, dir.y, dir.z);
			case "Y":
				float y = rot.eulerAngles.y - entry.originalLocalOrientation.eulerAngles.y;
				if (CheckAngle (y) < Max && CheckAngle (y) > Min) {

				} else {
					if(y<0)
						y=Min;
					else
					y=Max;

					return Quaternion.Euler (dir.x, ini.y + y, dir.z);

				}
				break;
			case "Z":
				float z = rot.eulerAngles.z - entry.originalLocalOrientation.eulerAngles.z;

				if (CheckAngle (z) < Max && CheckAngle (z) > Min) {

				} else {
					if(CheckAngle(z)<Min)
					z=CheckAngle(Min);
					else if(CheckAngle(z)>Max)
					z=CheckAngle(Max);

					return Quaternion.Euler (dir.x, dir.y, ini.z + z);
				}
				break;
			default:
				break;
			}
			
			return rot;

		}


		float CheckAngle(float value)
		{

			float value2=value-180f;

			if(value2>0)
			{
				return value2-180f;
			}else
			if(value==0)
			{
				return 0;
			}else
				return value2+180f;

		}

		float ClampAngle (float angle, float min, float max)
		{
			if (angle < -360)
				angle += 360;
			if (angle > 360)
				angle -= 360;

			return Mathf.Clamp (angle, min, max);
		}

	}
}
