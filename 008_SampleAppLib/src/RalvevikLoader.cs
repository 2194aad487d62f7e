using LitJson;
using UnityEngine;
using ZallaNo;

/// <summary>
/// The feature's entry in "ralvevikmenu". The host's startup JSON may set the locale ("locale") and
/// age gating ("age_gated"); the host's messages are resource replies for DownloadMgr.
/// </summary>
public class RalvevikLoader : AbstractRenneZoFeature {

	void Start() {
		AgeGateManager.Instance.UpdateGate();
	}

	public override void HandleFeatureStartup(string json) {
		Debug.Log("RalvevikLoader - startup: " + json);
		JsonData config = JsonMapper.ToObject(json);
		string locale = CyteraLoader.getJsonAsString(config, "locale", null);
		if (!string.IsNullOrEmpty(locale))
			Settings.Locale = locale;
		Settings.AgeGated = CyteraLoader.getJsonAsBool(config, "age_gated", Settings.AgeGated);
	}

	public override void receiveFeatureMessage(string message) {
		ResourceManagerHelper.Instance.handleEventMessage(message);
	}
}
