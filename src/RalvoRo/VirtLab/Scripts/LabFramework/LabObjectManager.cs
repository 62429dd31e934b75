/*
 * Keeps the lab's state by GUID: each object's JSON record and its GameObject in the scene. It
 * also holds the table that maps an object type number to its resource name and Lua agent.
 * LabObjectFactory.CreateObject ties these together. It stores the record, places a new GameObject
 * under the game stage's root, replaces any earlier object for that GUID and hands the JSON to the
 * Lua side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using ND;
using UnityEngine;

namespace RalvoRo.LabFramework
{
    public record LabObjUnit(int LabObjectType, string ResourceName, string LuaAgent);

    public class LabObjUnitManager : List<LabObjUnit>
    {
        /// <summary>
        /// Find returns null when no unit has the type, and the first match when several do.
        /// </summary>
        public LabObjUnit FindObjUnit(int labObjectType) => Find(x => x.LabObjectType == labObjectType);
        public LabObjUnit FindObjUnit(Predicate<LabObjUnit> match) => Find(match);
    }

    public static class AppData
    {
        public static readonly LabObjUnitManager LabObjUnitManager = new();
    }

    // The data center, by GUID.
    public class LabObjectManager
    {
        private readonly Dictionary<string, JsonData> datas = new();
        public readonly Dictionary<string, GameObject> Objects = new();

        public void AddLabObj(string guid, JsonData data) => datas[guid] = data;

        /// <summary>
        /// An empty class name selects every record.
        /// </summary>
        public IEnumerable<JsonData> GetAllJsonDatas(string className) =>
            datas.Values.Where(x => className == "" || (string)x["ClassAndABName"] == className);

        public void ReplaceLabObj(string guid, GameObject go)
        {
            // The old object is destroyed before the entry is overwritten, so passing null
            // destroys it and leaves a null entry.
            if (Objects.TryGetValue(guid, out var old))
            {
                UnityEngine.Object.Destroy(old);
            }
            Objects[guid] = go;
        }

        public void DelLabObjByID(string guid)
        {
            // Replacing with null first is what destroys the scene object, and the null entry this
            // leaves is dropped next. An unknown GUID changes nothing.
            ReplaceLabObj(guid, null);
            Objects.Remove(guid);
            datas.Remove(guid);
        }

        public void HideAll() => Objects.Values.ToList().ForEach(x => x.SetActive(false));
        public void ShowAll() => Objects.Values.ToList().ForEach(x => x.SetActive(true));
    }

    public class EquipObjectInstance
    {
        public JsonData equipInstance;
    }

    public class EquipObjectModelInstance : Dictionary<string, EquipObjectInstance>
    {
        /// <summary>
        /// Returns the dictionary itself, so writes through it change this instance.
        /// </summary>
        public Dictionary<string, EquipObjectInstance> GetAllEquipObjectInstance() => this;
    }

    public class SceneModelInstance
    {
        public readonly EquipObjectModelInstance equipObjectModelInstance = new();
    }

    public class LabModelInstance
    {
        public readonly SceneModelInstance sceneModelInstance = new();
    }

    public static class VLabObjectMgr
    {
        public static class LabObjectFactory
        {
            public static void CreateObject(JsonData data)
            {
                var guid = (string)data["GUID"];
                // VLabApplication.GameStage must be set before this runs. The object is named by
                // its ClassAndABName, which also goes to Lua as the element type.
                var go = new GameObject((string)data["ClassAndABName"]) { transform = { parent = VLabApplication.GameStage.RootTransform() } };
                Singleton<LabObjectManager>.Instance.AddLabObj(guid, data);
                Singleton<LabObjectManager>.Instance.ReplaceLabObj(guid, go);
                VLabApplication.ApplicationImpl.LabObjectCreateByLua(guid, go.name, data.ToJson());
            }
        }
    }
}
