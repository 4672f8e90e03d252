// The bonus music gallery of the music selection scene: the cover flow and the cover details, two children of the scene's root
// "Music Selection" (Scenes.cs, "SongSelect"); the paths are from that root.
namespace FluteMaster.Host
{
	/// <summary>
	/// A constant only: two objects, their children and the fields of their components, held as
	/// text. Both objects start inactive, as do Update Packs, Cover Details Back and Downloading.
	/// GameHost's screen printout and click lookup skip an inactive object together with all its
	/// children, so none of these can be seen or clicked until something activates them.
	/// </summary>
	public static class Gallery
	{
		/// <summary>
		/// This is a comma-separated run of two child entries, not a whole JSON document. A ref
		/// value is an object path from the scene root, so renaming a child such as Panel means
		/// changing every ref that runs through it; a res value is a prefab path. Several fields
		/// point at one object for different components: CanvasGroup and Panel both point at Cover
		/// Flow/Panel, and InputContext and coverFlowAnimation both point at Cover Flow, which
		/// carries InputContextComponent and CoverFlowAnimationCustom. The Name and Price texts
		/// start empty, so the printout lists no text line for them until they are set.
		/// </summary>
		public const string Children = """
				{"name": "Cover Flow", "active": false, "components": [
					{"type": "CoverFlow", "fields": {
						"CoverPrefab": {"res": "Prefabs/Gallery/Cover"},
						"UpdatingStorePrefab": {"res": "Prefabs/Gallery/Updating Store"},
						"Panel": {"ref": "Cover Flow/Panel"},
						"CoversParent": {"ref": "Cover Flow/Panel/Covers"},
						"UpdatePacksButton": {"ref": "Cover Flow/Update Packs"},
						"coverDetailsBackButton": {"ref": "Cover Flow/Cover Details Back"},
						"downloadingIndicator": {"ref": "Cover Flow/Downloading"},
						"CoverDetails": {"ref": "Cover Details"},
						"coverDetailsTransform": {"ref": "Cover Details"},
						"backgroundImage": {"ref": "Cover Flow/Background"},
						"blockerImage": {"ref": "Cover Flow/Blocker"},
						"CanvasGroup": {"ref": "Cover Flow/Panel"},
						"InputContext": {"ref": "Cover Flow"},
						"coverFlowAnimation": {"ref": "Cover Flow"}}},
					"InputContextComponent", "CoverFlowAnimationCustom"],
				 "children": [
					{"name": "Background", "components": ["Image"]},
					{"name": "Panel", "components": ["CanvasGroup"], "children": [{"name": "Covers"}]},
					{"name": "Blocker", "components": ["Image"]},
					{"name": "Update Packs", "active": false, "components": ["Image", "Button"],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Update packs"}}]}]},
					{"name": "Cover Details Back", "active": false, "components": ["Image", "Button"],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Close"}}]}]},
					{"name": "Downloading", "active": false, "components": ["Image"]}]},
				{"name": "Cover Details", "active": false, "components": [
					{"type": "CoverDetails", "fields": {
						"MusicListPrefab": {"res": "Prefabs/Music List"},
						"musicListParent": {"ref": "Cover Details/Songs"},
						"purchaseButton": {"ref": "Cover Details/Purchase"},
						"downloadButton": {"ref": "Cover Details/Download"},
						"deleteButton": {"ref": "Cover Details/Delete"},
						"priceText": {"ref": "Cover Details/Price"},
						"coverNameText": {"ref": "Cover Details/Name"},
						"InputContext": {"ref": "Cover Details"}}},
					"InputContextComponent"],
				 "children": [
					{"name": "Name", "components": [{"type": "TextMeshProUGUI", "fields": {"text": ""}}]},
					{"name": "Price", "components": [{"type": "TextMeshProUGUI", "fields": {"text": ""}}]},
					{"name": "Songs"},
					{"name": "Purchase", "components": ["Image", "Button"],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Buy"}}]}]},
					{"name": "Download", "components": ["Image", "Button"],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Download"}}]}]},
					{"name": "Delete", "components": ["Image", "Button"],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Delete"}}]}]}]},
			""";
	}
}
