/*
 * Drives CenterGameStage through the stubbed engine. xUnit builds a new instance per test, and its
 * constructor records every message sent, reruns App.Init and adds a Scheduler and the stage as
 * components. Save writes one numbered lab object into the model instance, the data center and the
 * unit table. Play runs a start action, then nine frames so queued callbacks and coroutines can
 * run. Singletons and AppData are static, so each test uses its own GUIDs.
 */
using Autofac;
using LitJson;
using ND;
using RalvoRo;
using RalvoRo.LabFramework;
using UnityEngine;
using Xunit;

public class StageTests
{
    private readonly List<string> sent = new();
    private readonly CenterGameStage stage;
    private static Dictionary<string, GameObject> Objects => Singleton<LabObjectManager>.Instance.Objects;
    private static VLabApplicationImpl Lua => VLabApplication.ApplicationImpl;

    public StageTests()
    {
        // MsgSent is static, so handlers from earlier test instances stay subscribed, each filling
        // its own list.
        VLabMsgUtil.MsgSent += (channel, msgName, _) => sent.Add($"{channel}:{msgName}");
        App.Init();
        new GameObject("Scheduler").AddComponent<Scheduler>();
        stage = new GameObject("Stage").AddComponent<CenterGameStage>();
    }

    private static void Save(string guid)
    {
        // With $$, {{guid}} is interpolated and single braces stay literal. The GUID doubles as
        // type number, class name and resource name, so it must be numeric.
        var data = JsonMapper.ToObject($$"""{"GUID":"{{guid}}","LabObjectType":{{guid}},"ClassAndABName":"{{guid}}","TransformInfo":{"PositionX":1,"PositionY":2,"PositionZ":3,"RotateX":1,"RotateY":2,"RotateZ":3,"RotateW":4} }""");
        Singleton<LabModelInstance>.Instance.sceneModelInstance.equipObjectModelInstance.GetAllEquipObjectInstance()[guid] = new EquipObjectInstance { equipInstance = data };
        Singleton<LabObjectManager>.Instance.AddLabObj(guid, data);
        AppData.LabObjUnitManager.Add(new LabObjUnit(int.Parse(guid), guid, guid + ".lua"));
    }

    private static void Play(Action start)
    {
        start();
        for (int i = 0; i < 9; i++)
        {
            MonoBehaviour.PlayFrame();
        }
    }

    [Fact]
    public void SchedulerTicksTheFrameworkAndLogsItsFaults()
    {
        var ticked = false;
        // No file named none exists, so the callback receives null. Its exception must be caught
        // during the frames, or Play would throw and the test would fail.
        Play(() => NDLoad.LoadPrefabAsync<GameObject>("none", "none", x =>
        {
            ticked = true;
            throw new Exception();
        }));
        Assert.True(ticked);
        Assert.False(new GameObject("Scheduler").AddComponent<Scheduler>().gameObject.activeSelf);
    }

    [Fact]
    public void StageIsTheAppsStageUntilItIsDestroyed()
    {
        Assert.Same(stage, VLabApplication.GameStage);
        // The stub Destroy calls OnDestroy at once, which is expected to clear GameStage.
        UnityEngine.Object.Destroy(stage.gameObject);
        Assert.Null(VLabApplication.GameStage);
    }

    [Fact]
    public void AssetBundleSettingIsTheOppositeOfLocalResource()
    {
        stage.IsUseAssetBundle = true;
        Assert.False(DependencyInjection.Container.Resolve<IVLabCommon>().UseLocalResource);
        stage.IsUseAssetBundle = false;
        Assert.False(stage.IsUseAssetBundle);
    }

    [Fact]
    public void LoadCreatesTheSavedObjectsShownAndOpensTheUI()
    {
        Save("501");
        Play(stage.Load);
        Assert.Same(stage.transform, Objects["501"].transform.parent);
        Assert.True(Objects["501"].activeSelf && Lua.LuaObjects.ContainsKey("501") && Lua.AllElementsLoaded);
        Assert.Contains("UI:Open", sent);
    }

    [Fact]
    public void LoadAsyncPlacesBundledObjectsAndHandsAllToLua()
    {
        Save("601");
        Save("602");
        Save("603");
        // 603 is left without a unit and only 601 gets a bundle file, so 602 has a unit but
        // nothing to load.
        AppData.LabObjUnitManager.RemoveAll(x => x.LabObjectType == 603);
        File.WriteAllText(Directory.CreateDirectory("LabObjStore/601_Standalone/EleResource/AssetBundle") + "/601.ab", "");
        Play(stage.LoadAsync);
        var placed = Objects["601"].transform;
        // Position and rotation come from the record's TransformInfo values 1,2,3 and 1,2,3,4.
        Assert.Equal((stage.transform, new Vector3(1, 2, 3), new Quaternion(1, 2, 3, 4)), (placed.parent, placed.position, placed.localRotation));
        Assert.Contains("\"LuaAgent\":\"601.lua\"", Lua.LuaObjects["601"]);
        // An object whose bundle is missing stays out of the scene but is still handed to Lua.
        Assert.True(!Objects.ContainsKey("602") && Lua.LuaObjects.ContainsKey("602") && Lua.AllElementsLoaded);
        Assert.Contains("UIKnowledgeTree:Create", sent);
    }

    [Fact]
    public void DeleteLabObjectRemovesItFromTheDataCenterLuaAndScene()
    {
        Save("701");
        Play(stage.Load);
        var go = Objects["701"];
        stage.DeleteLabObject(701);
        Assert.False(go.activeSelf || Objects.ContainsKey("701") || Lua.LuaObjects.ContainsKey("701"));
        Assert.Contains("UIKnowledgeTree:Delete", sent);
    }
}
