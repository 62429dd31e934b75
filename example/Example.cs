/*
 * Runs a lab from the command line. The first argument names a JSON file: its Units fill the unit
 * table and its Objects are stored by GUID. A Scheduler and a CenterGameStage are then created,
 * and the stage loads synchronously or, when the second argument is "bundle", asynchronously.
 * After sixty frames an optional third argument deletes one object, and the scene objects and the
 * Lua side's state are printed.
 */
#:project ../src/VirtLab.csproj
#:property PublishAot=false
using System.Text.Json;
using System.Text.Json.Nodes;
using LitJson;
using ND;
using RalvoRo;
using RalvoRo.LabFramework;
using UnityEngine;

var lab = JsonNode.Parse(File.ReadAllText(args[0]))!;
AppData.LabObjUnitManager.AddRange(lab["Units"].Deserialize<LabObjUnit[]>()!);
foreach (var item in lab["Objects"]!.AsArray())
{
    var data = JsonMapper.ToObject(item!.ToJsonString());
    Singleton<LabModelInstance>.Instance.sceneModelInstance.equipObjectModelInstance.GetAllEquipObjectInstance()[(string)data["GUID"]] = new EquipObjectInstance { equipInstance = data };
    Singleton<LabObjectManager>.Instance.AddLabObj((string)data["GUID"], data);
}
VLabMsgUtil.MsgSent += (channel, msgName, _) => Console.WriteLine($"message {msgName} on {channel}");

new GameObject("Scheduler").AddComponent<Scheduler>();
var stage = new GameObject("CenterGameStage").AddComponent<CenterGameStage>();
stage.IsUseAssetBundle = args[1] == "bundle";
if (stage.IsUseAssetBundle)
    stage.LoadAsync();
else
    stage.Load();
for (int i = 0; i < 60; i++)
{
    MonoBehaviour.PlayFrame();
}
if (args.Length > 2)
{
    stage.DeleteLabObject(int.Parse(args[2]));
}

foreach (var (guid, go) in Singleton<LabObjectManager>.Instance.Objects)
{
    Console.WriteLine($"{guid} {go.name} at {go.transform.position} active: {go.activeSelf}");
}
var lua = VLabApplication.ApplicationImpl;
Console.WriteLine($"Lua side: {string.Join(", ", lua.LuaObjects)}; all elements loaded: {lua.AllElementsLoaded}");
