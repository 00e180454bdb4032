/*
 * Builds DataNode objects straight from parsed JSON and checks how content, modules, the 3D ignore
 * lists and the behaviour object are read, including the fallbacks used when an object is absent.
 */
using SimpleJSON;
using Xunit;

public class DataNodeTests
{
    [Fact]
    public void ContentAndModulesFallBackToTheWholeNode()
    {
        JSONNode lNode = JSON.Parse("{\"id\":\"a\",\"selectable\":false,\"text\":\"t\"}");
        DataNode lData = new DataNode("a", "/a", lNode, "A", "1");

        // Without content or modules objects, both read from the whole node, so text and
        // selectable are found at top level.
        Assert.Equal("t", lData.ContentNode["text"].Value);
        Assert.False(lData.ModulesNode[ModulesInfos.selectable.Value].AsBool);
        Assert.NotNull(lData.ModulesNode[ModulesInfos.selectable.Value]);
    }

    [Fact]
    public void ContentModulesAndFunctionsAreReadFromTheirObjects()
    {
        JSONNode lModules = JSON.Parse("{\"content\":{\"text\":\"c\"},\"modules\":{\"qrcode\":true},\"functions\":{\"qrcode\":false}}");
        JSONNode lFunctions = JSON.Parse("{\"functions\":{\"qrcode\":true}}");

        Assert.Equal("c", new DataNode("a", "/a", lModules, "A", "1").ContentNode["text"].Value);
        // Modules win over functions when both are present: qrcode is true under modules though
        // false under functions.
        Assert.True(new DataNode("a", "/a", lModules, "A", "1").ModulesNode[ModulesInfos.qrcode.Value].AsBool);
        // With only functions, its qrcode value is used, and content still falls back to the whole
        // node.
        Assert.True(new DataNode("b", "/b", lFunctions, "B", "1").ModulesNode[ModulesInfos.qrcode.Value].AsBool);
        Assert.True(new DataNode("b", "/b", lFunctions, "B", "1").ContentNode["functions"] != null);
    }

    [Fact]
    public void NodeBuiltFromABehaviourHasEmptyContentAndModules()
    {
        // Built from a behaviour rather than JSON, the node has no content keys and a false qrcode
        // module.
        DataNode lData = new DataNode("a", "/a", "A", new Behavior(null, null));

        Assert.True(lData.ContentNode["text"] == null);
        Assert.False(lData.ModulesNode[ModulesInfos.qrcode.Value].AsBool);
    }

    [Fact]
    public void BothIgnoreListsGoToIgnoreDisplay3DChildren()
    {
        JSONNode lNode = JSON.Parse("{\"ignoremenu3D\":[\"x\",\"y\"],\"ignorerepresentation3D\":[\"z\"]}");

        // ignoremenu3D entries come first, then ignorerepresentation3D; a node with neither gives
        // an empty list, not null.
        Assert.Equal(new[] { "x", "y", "z" }, new DataNode("a", "/a", lNode, "A", "1").IgnoreDisplay3DChildren);
        Assert.Empty(new DataNode("a", "/a", JSON.Parse("{}"), "A", "1").IgnoreDisplay3DChildren);
    }

    [Fact]
    public void BehaviourReadsTemplatesStyleWorldAndModules()
    {
        JSONNode lNode = JSON.Parse("{\"behaviour\":{\"main\":\"SimpleListMenu\",\"menu_item\":\"SimpleMenuItem\",\"breadcrumb\":\"NoBreadcrumb\",\"style\":\"tourisme\","
            + "\"world\":{\"geometry\":{\"type\":\"Point\",\"coordinates\":[700000,6600000]}},\"modules\":{\"dispos\":[\"u\"]}}}");
        Behavior lBehaviour = new DataNode("a", "/a", lNode, "A", "1").Behaviour;

        Assert.Equal("SimpleListMenu", lBehaviour.MainTemplate);
        Assert.Equal("SimpleMenuItem", lBehaviour.MenuItemTemplate);
        Assert.Equal("NoBreadcrumb", lBehaviour.BreadcrumbTemplate);
        Assert.Equal("tourisme", lBehaviour.StyleName);
        // The world object is kept as JSON, and modules keeps the behaviour's own modules object.
        Assert.Equal("Point", lBehaviour.WorldNode["geometry"]["type"].Value);
        Assert.Equal(1, lBehaviour.ModulesNode["dispos"].Count);
    }

    [Fact]
    public void NodeWithoutBehaviourHasEmptyTemplatesAndNoWorld()
    {
        Behavior lBehaviour = new DataNode("a", "/a", JSON.Parse("{}"), "A", "1").Behaviour;

        // An absent behaviour still gives a Behavior object, with empty template names, no world
        // and an empty modules node.
        Assert.Equal("", lBehaviour.MainTemplate);
        Assert.True(lBehaviour.WorldNode == null);
        Assert.Equal(0, lBehaviour.ModulesNode.Count);
    }
}
