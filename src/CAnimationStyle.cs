/*
 * Builds an animation description from a JSON string. The constructor reads the JSON through
 * JsonFx into the _JAnimationStyle mirror class, with VectorConverter registered for Vector3
 * members, and copies each field across. It turns mega_modifiers into CModifier objects only when
 * mega_modify_object is set. ApplyAnimation creates a style and records the target transform.
 * OnEndAnimation later hands that transform to GUIController's ResetItem message, so a style built
 * with the constructor alone passes a null transform.
 */
using UnityEngine;
using JsonFx.Json;

public class CAnimationStyle {

	public bool HasAnimationObject;
	public bool HasModifyObject;

	public string BundleName { get; set; }
	public EnumAnimationType AnimationType;
    public string ClipName;
    public Vector3 RootPos;
    public CModifier[] ModifierArray;

	private Transform mTransform;

	public CAnimationStyle (string pJson) {

		JsonReaderSettings jsettings = new JsonReaderSettings();
		jsettings.AddTypeConverter(new VectorConverter());
		JsonReader jr = new JsonReader(pJson, jsettings);
		_JAnimationStyle jas = jr.Deserialize<_JAnimationStyle>();

		BundleName = jas.bundle_name;
		HasAnimationObject = jas.animation_object;
		HasModifyObject = jas.mega_modify_object;
		AnimationType = jas.animation_type;
		ClipName = jas.clip_name;
		RootPos = jas.root_pos;
		// ModifierArray stays null when the flag is false, so readers must check HasModifyObject
		// before using it.
		if (HasModifyObject)
			ModifierArray = ParseModifierArray( jas );
	}

	public void OnEndAnimation() {
        // GUIController puts the item back where it stood.
        GUIController.Instance.SendMessage("ResetItem", mTransform, SendMessageOptions.DontRequireReceiver);

	}

	public static CAnimationStyle ApplyAnimation(CAnimation pAnimComponent, Transform pObject, string pJson) {

        var aniStyle = new CAnimationStyle(pJson);
        aniStyle.mTransform = pObject;

        return aniStyle;
    }

	private static CModifier[] ParseModifierArray(_JAnimationStyle jas) {
		
		var mtd = new System.Collections.Generic.List<CModifier>();
		
		// The flag and the array must agree: if mega_modify_object is true but the JSON has no
		// mega_modifiers array, this foreach runs over null and throws.
		foreach (var jm in jas.mega_modifiers) {
			
			CModifier md = new CModifier();
			md.ModifierName = jm.modifier_name;
			md.CommonValues = ParseModifierCommonValues(jm);
			md.ModifierValuesArray = ParseModifierValuesArray(jm);
			
			mtd.Add(md);
		}
		
		return mtd.ToArray();
	}

	private static CCommonValues ParseModifierCommonValues(_JModifier jm) {
		
		var cv = new CCommonValues();
		// common_values is read without a null check, so every modifier object in the JSON must
		// include it.
		cv.Order = jm.common_values.Order;
		cv.Offset = new Vector3(jm.common_values.Offset.x, jm.common_values.Offset.y, jm.common_values.Offset.z);
		
		cv.gizmoPos = new Vector3(jm.common_values.gizmoPos.x, jm.common_values.gizmoPos.y, jm.common_values.gizmoPos.z);
		cv.gizmoRot = new Vector3(jm.common_values.gizmoRot.x, jm.common_values.gizmoRot.y, jm.common_values.gizmoRot.z);
		cv.gizmoScale = new Vector3(jm.common_values.gizmoScale.x, jm.common_values.gizmoScale.y, jm.common_values.gizmoScale.z);
		return cv;
	}

	private static CModifierValue[] ParseModifierValuesArray(_JModifier jm) {
		
		var mvl = new System.Collections.Generic.List<CModifierValue>();
		// An empty modifier_values array yields an empty CModifierValue array; a missing one
		// throws here.
		foreach (var jmv in jm.modifier_values) {
			
			CModifierValue mv = new CModifierValue();
			mv.FieldName = jmv.field_name;
			mv.FieldValue = jmv.field_value;
			
			mvl.Add(mv);
		}
		return mvl.ToArray();
	}
}

[JsonFx.Json.JsonOptInAttribute]
public class _JAnimationStyle {

	[JsonFx.Json.JsonMemberAttribute]public bool animation_object;
	[JsonFx.Json.JsonMemberAttribute]public bool mega_modify_object;
	[JsonFx.Json.JsonMemberAttribute]public EnumAnimationType animation_type;
	[JsonFx.Json.JsonMemberAttribute]public string clip_name;
	[JsonFx.Json.JsonMemberAttribute]public string bundle_name;
	[JsonFx.Json.JsonMemberAttribute]public _JModifier[] mega_modifiers;
	/// <summary>
	/// The initializer gives (0, 0, 15). That value is kept when the JSON leaves out root_pos, and
	/// the constructor copies it into RootPos.
	/// </summary>
	[JsonFx.Json.JsonMemberAttribute]public Vector3 root_pos = new Vector3(0f, 0f, 15f);
}
