using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ND;
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;

namespace RalvoRo
{
    public interface IGameStage
    {
        bool IsUseAssetBundle { get; set; }
        Transform RootTransform();
        void DeleteLabObject(int ObjID);
        void Load();

        void LoadAsync();
    }

    /// <summary>
    /// 是用作者台/接收台资源的生成模式
    /// </summary>
    public class CenterGameStage : MonoBehaviour, IGameStage
    {
        [SerializeField]
        private Transform _StageRoot;

        /// <summary>
        /// This property stores nothing itself: it is the inverse of UseLocalResource on the
        /// resolved IVLabCommon.
        /// </summary>
        public bool IsUseAssetBundle
        {
            get => !DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource;
            set => DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource = !value;
        }

        private static readonly bool openWithAssetBundle = true;

        private void Awake()
        {
            U3DUtil.LogAppInfo("GameStage Awake");

            // Only one stage is expected. A second one logs an error but still replaces the
            // registered stage.
            if (VLabApplication.GameStage is not null)
            {
                U3DUtil.LogAppError("VLabApplication.GameStage is not null");
            }

            VLabApplication.GameStage = this;

            if (_StageRoot == null)
            {
                _StageRoot = this.transform;
            }
        }

        private void OnDestroy()
        {
            // Clear the global only if it still points here, so destroying an older stage cannot
            // unregister a newer one.
            if (VLabApplication.GameStage == this)
            {
                VLabApplication.GameStage = null;
            }
        }

        public Transform RootTransform()
        {
            return _StageRoot;
        }

        /// <summary>
        /// The ID is passed as a string to both the data manager and Lua, and the UI refresh runs
        /// after both removals.
        /// </summary>
        public void DeleteLabObject(int ObjID)
        {
            // 数据中心移除
            Singleton<LabObjectManager>.Instance.DelLabObjByID(ObjID.ToString());
            // lua中释放
            VLabApplication.ApplicationImpl.LabObjectDelByLua(ObjID.ToString());
            // UI刷新
            VLabMsgUtil.SendMsgByChannel(LabEvent.MsgChannel.UIKnowledgeTree, "Delete", null);
        }

        public void Load()
        {
            // This runs on the Scheduler, not on this component, so disabling or destroying the
            // stage does not stop the load.
            Scheduler.Instance.StartCoroutine(DelayLoad());
        }

        public void LoadAsync()
        {
            StartCoroutine(DelayLoadAsync());
        }

        private IEnumerator DelayLoad(int delayFrame = 1)
        {
            yield return new WaitForEndOfFrame();
            // 加载作者台保存的内容
            var labObjDatas = Singleton<LabModelInstance>.Instance.sceneModelInstance.equipObjectModelInstance.GetAllEquipObjectInstance();
            // One object is created per frame. The finish notice and the UI Open message are sent
            // only after all of them exist.
            yield return LoadByLabObjectDataList(labObjDatas);
            VLabApplication.ApplicationImpl.LoadAllElementFinish();
            VLabMsgUtil.SendMsgUI(LabEvent.MsgNames.UI.Open, null);
            yield return null;
        }

        private IEnumerator DelayLoadAsync(int delayFrame = 1)
        {
            yield return new WaitForEndOfFrame();
            // 加载作者台保存的内容
            var allValues = Singleton<LabObjectManager>.Instance.GetAllJsonDatas("");
            // This does not wait for the asset loads. Completion is reported only through the
            // callback.
            LoadByLabObjectDataListAsync(allValues.ToList(), () =>
            {
                VLabApplication.ApplicationImpl.LoadAllElementFinish();
            });
            yield return null;
        }

        private IEnumerator WaitFrames(int delayFrame)
        {
            // A value of zero or less still waits one frame.
            delayFrame = delayFrame < 1 ? 1 : delayFrame;
            for (int i = 0; i < delayFrame; i++)
            {
                yield return null;
            }
        }

        /// <summary>
        /// undo的时候也会调用，undo的时候需要区分下
        /// </summary>

        public IEnumerator LoadByLabObjectDataList(Dictionary<string, EquipObjectInstance> labObjDatas, bool bIsUndoRedo = false, bool bActive = false)
        {
            // Everything is hidden after each creation, so nothing appears until the final
            // ShowAll. For example, 30 objects take 30 frames.
            foreach (var kv in labObjDatas)
            {
                VLabObjectMgr.LabObjectFactory.CreateObject(kv.Value.equipInstance);
                Singleton<LabObjectManager>.Instance.HideAll();
                yield return null;
            }
            Singleton<LabObjectManager>.Instance.ShowAll();
        }

        public void LoadByLabObjectDataListAsync(List<JsonData> labObjDatas, Action CompleteCallback, bool bIsUndoRedo = false, bool bActive = false)
        {
            int count = 0;
            // An empty list completes at once. The loop below then does nothing, so the callback
            // fires only once.
            if (labObjDatas.Count == 0)
                CompleteCallback?.Invoke();
            foreach (var labObjData in labObjDatas)
            {
                // This changes the caller's JsonData. The added LuaData marks the entry as
                // NewCreate, so the check below always passes.
                if (!labObjData.ContainsKey("LuaData"))
                {
                    JsonData keyValues = new JsonData();
                    keyValues["NewCreate"] = true;
                    labObjData["LuaData"] = keyValues;
                    int LabObjectType = (int)labObjData["LabObjectType"];
                    LabObjUnit labObj = VLabApplication.ApplicationImpl.LabObjUnitManager.FindObjUnit(LabObjectType);
                    if (labObj != null)
                    {
                        labObjData["LuaAgent"] = labObj.LuaAgent;
                    }
                }
                if (labObjData.ContainsKey("LuaData"))
                {
                    string ElementType = (string)labObjData["ClassAndABName"];
                     
                    JsonData transformInfoData = null;
                    // Both "transformInfo" and "TransformInfo" keys are accepted, and the
                    // lower-case one wins.
                    if (labObjData.ContainsKey("transformInfo"))
                        transformInfoData = labObjData["transformInfo"];
                    else
                        transformInfoData = labObjData["TransformInfo"];
                    // guid
                    string elementGUID = (string)labObjData["GUID"];
                    // The match is on ClassAndABName against ResourceName, not on LabObjectType as
                    // above.
                    LabObjUnit labObj = AppData.LabObjUnitManager.FindObjUnit(x=>x.ResourceName == ElementType);
                    if (labObj != null)
                    {
                        NDLoad.LoadPrefabAsync<GameObject>($"{DependencyInjection.Container.Resolve<IVLabCommon>().LabObjStorePath}{labObj.ResourceName}{LabConstants.PublishStandalone}/{LabConstants.EleResourceName}/AssetBundle/{labObj.ResourceName}{LabConstants.AssetBundleSuffix}", labObj.ResourceName, (x) =>
                        {
                            var GO = NDLoad.Instantiate(x, _StageRoot);
                            // If instantiation returns null, the transform and the replacement are
                            // skipped. Lua creation and counting still run, so completion is not
                            // blocked.
                            if (GO != null)
                            {
                                U3DUtil.LogAppInfo(transformInfoData["PositionX"].ToString() + "_" + transformInfoData["PositionY"].ToString() + "_" + transformInfoData["PositionZ"].ToString() + "_");
                                GO.transform.position = new Vector3((float)transformInfoData["PositionX"], (float)transformInfoData["PositionY"], (float)transformInfoData["PositionZ"]);
                                // Position is set in world space but rotation in local space, from
                                // the raw quaternion parts.
                                GO.transform.localRotation = new Quaternion((float)transformInfoData["RotateX"], (float)transformInfoData["RotateY"],
                                    (float)transformInfoData["RotateZ"], (float)transformInfoData["RotateW"]);
                                Singleton<LabObjectManager>.Instance.ReplaceLabObj(elementGUID, GO);
                            }

                            // Lua errors are only logged, so the count below still advances.
                            try
                            {
                                // lua 侧创建实例
                                VLabApplication.ApplicationImpl.LabObjectCreateByLua(elementGUID, ElementType, labObjData.ToJson());
                            }
                            catch (Exception e)
                            {
                                U3DUtil.LogAppError(e.ToString());
                            }

                            VLabMsgUtil.SendMsgByChannel(LabEvent.MsgChannel.UIKnowledgeTree, "Create", null);
                            count++;
                            // count covers entries loaded here and unmatched ones below.
                            // Completion fires when the last one is counted, and never fires if
                            // some load does not call back.
                            if (labObjDatas.Count == count)
                            {
                                CompleteCallback?.Invoke();
                            }

                        });
                    }
                    else if (labObjDatas.Count == ++count)
                        CompleteCallback?.Invoke();
                }

            }
        }
    }
}
