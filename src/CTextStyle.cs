/*
 * Turns a JSON text-style description into a CTextStyle. Parse reads the JSON with JsonFx into the
 * _JStyle mirror classes, using VectorConverter for Vector3 members. It copies font, extrusion and
 * texture-mapping settings into CExtrusion and CTextureMapping. When mega_modify_object is set, it
 * also builds CModifier objects from mega_modifiers. Each CModifier holds a CCommonValues and an
 * array of CModifierValue name/value string pairs. GetAppropriateValue turns a "type:value" string
 * into an int, float, bool or Vector3. The underscore-prefixed classes are opt-in JsonFx targets
 * whose member names match the JSON keys.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;

public class CTextStyle {

	public Material[] Materials;
	public float FontSize;
	public string FontName;
	public CExtrusion Extrusion;
	public CTextureMapping TextureMapping;
	public bool HasModifyObject;
	public CModifier[] ModifierArray;
	
	public CTextStyle () {
		// this is when we deserialize from json
	}

	public static CTextStyle Parse (string json) {
		
		CTextStyle ret = new CTextStyle();
		JsonReaderSettings jsettings = new JsonReaderSettings();
		jsettings.AddTypeConverter(new VectorConverter());
		JsonReader jr = new JsonReader(json, jsettings);
		_JStyle js = jr.Deserialize<_JStyle>();
		ret.FontName = js.font_name;
		// font_size is an int in the JSON and widens to the float FontSize.
		ret.FontSize = js.font_size;
		// Both constructors read their argument's fields directly, so the JSON must contain
		// extrusion and texture_mapping objects or Parse throws here.
		ret.Extrusion = new CExtrusion(js.extrusion);
		ret.TextureMapping = new CTextureMapping(js.texture_mapping);
		ret.HasModifyObject = js.mega_modify_object;
		// ModifierArray stays null unless the flag is true.
		if (ret.HasModifyObject)
			ret.ModifierArray = ParseModifierArray(js); 

		return ret;
	}

	private static CModifier[] ParseModifierArray(_JStyle js) {

		var mtd = new List<CModifier>();

		// If mega_modify_object is true, mega_modifiers must be present; a null array makes this
		// foreach throw.
		foreach (var jm in js.mega_modifiers) {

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
		// Every modifier in the JSON needs a common_values object, since it is read without a null
		// check.
		cv.Order = jm.common_values.Order;
		cv.Offset = new Vector3(jm.common_values.Offset.x, jm.common_values.Offset.y, jm.common_values.Offset.z);

		cv.gizmoPos = new Vector3(jm.common_values.gizmoPos.x, jm.common_values.gizmoPos.y, jm.common_values.gizmoPos.z);
		cv.gizmoRot = new Vector3(jm.common_values.gizmoRot.x, jm.common_values.gizmoRot.y, jm.common_values.gizmoRot.z);
		cv.gizmoScale = new Vector3(jm.common_values.gizmoScale.x, jm.common_values.gizmoScale.y, jm.common_values.gizmoScale.z);
		return cv;
	}

	private static CModifierValue[] ParseModifierValuesArray(_JModifier jm) {

		var mvl = new List<CModifierValue>();
		foreach (var jmv in jm.modifier_values) {

			CModifierValue mv = new CModifierValue();
			mv.FieldName = jmv.field_name;
			mv.FieldValue = jmv.field_value;

			mvl.Add(mv);
		}
		return mvl.ToArray();
	}
}

public class CCommonValues {
	public int Order;
	public Vector3 Offset = Vector3.zero;
	
	public Vector3 gizmoPos = Vector3.zero;
	public Vector3 gizmoRot = Vector3.zero;
	/// <summary>
	/// Scale defaults to (1, 1, 1), while offset, gizmo position and gizmo rotation default to
	/// zero.
	/// </summary>
	public Vector3 gizmoScale = Vector3.one;
}

// This Modifier class hold modifier name and its modifier values
public class CModifier {
	public string ModifierName;
	public CCommonValues CommonValues;
	public CModifierValue[] ModifierValuesArray;
}

// This modifier value class holds the type of a particular modifier value and its corresponding value
public class CModifierValue {
	public string FieldName;
	public string FieldValue;
	
	// Converts FieldValue to a value of the type that it names.
	public object GetAppropriateValue() {
		
		// Splits at the first colon. For "float:2.5", type is "float" and val is "2.5". With no
		// colon, pos is -1 and Substring(0, -1) throws ArgumentOutOfRangeException.
		int pos = FieldValue.IndexOf(":");
		string type = FieldValue.Substring(0, pos);
		string val = FieldValue.Substring(pos+1);
		
		switch (type) {
			case "int":
				// int.Parse and float.Parse throw FormatException on malformed text and read
				// numbers in the current culture's format.
				return int.Parse(val);
			
			case "float":
				return float.Parse(val);
			
			// A bool is stored as an integer: "bool:0" gives false, and any other integer, such as
			// "bool:1", gives true.
			case "bool":
				int tmp = int.Parse(val);
				bool bd = tmp == 0 ? false : true; // condition operator not supported in the OR expression [Nexus 7 Bug; Unity v4.3]
				return bd;
				
			case "vector3":
				// Components are separated by '-': "vector3:1-2.5-3" gives (1, 2.5, 3). A minus
				// sign would add another separator and shift the parts, so components must be
				// non-negative. Fewer than three parts throws IndexOutOfRangeException.
				string[] coordinates = val.Split("-".ToCharArray());
				float x = float.Parse(coordinates[0]);
				float y = float.Parse(coordinates[1]);
				float z = float.Parse(coordinates[2]);
				return new Vector3(x,y,z);
		}
		
		// A type name outside the four cases, such as "string", returns null rather than throwing.
		return null;
	}
}



public class CExtrusion {
	
	public float ExtrusionDepth;
	public float BevelForce;
	public int Steps;
	public float BevelDepthPercentage;

	public CExtrusion (_JExtrusion je) {
		ExtrusionDepth = je.extrusion_depth;
		BevelForce = je.bevel_force;
		Steps = je.steps;
		BevelDepthPercentage = je.bevel_depth_percentage;
	}
}

public class CTextureMapping {
	public bool SplitSides;
	public bool Normalize;
	public Vector3 UVScaling;

	public CTextureMapping (_JTextureMapping jtm) {
		SplitSides = jtm.split_sides;
		Normalize = jtm.normalize;
		UVScaling = jtm.uv_scaling;
	}
}

// JsonFx classes for Unity3D Json object
[JsonFx.Json.JsonOptInAttribute]
public class _JTextureMapping {
	
	[JsonFx.Json.JsonMemberAttribute]public bool split_sides;
	[JsonFx.Json.JsonMemberAttribute]public int uv_mapping;	// CheckCase: single, sepretate, radial, scaled
	[JsonFx.Json.JsonMemberAttribute]public bool normalize;
	[JsonFx.Json.JsonMemberAttribute]public Vector3 uv_scaling = Vector3.one; // 3D not 2D!
}

[JsonFx.Json.JsonOptInAttribute]
public class _JExtrusion {
	
	[JsonFx.Json.JsonMemberAttribute]public int extrusion_mode;
	[JsonFx.Json.JsonMemberAttribute]public float extrusion_depth;
	[JsonFx.Json.JsonMemberAttribute]public float bevel_force;
	[JsonFx.Json.JsonMemberAttribute]public int steps;		// 1-10?
	[JsonFx.Json.JsonMemberAttribute]public float bevel_depth_percentage;
}

[JsonFx.Json.JsonOptInAttribute]
public class _JModifierValue {

	[JsonFx.Json.JsonMemberAttribute]public string field_name;
	[JsonFx.Json.JsonMemberAttribute]public string field_value;
}

[JsonFx.Json.JsonOptInAttribute]
public class _JCommonValues {
	[JsonFx.Json.JsonMemberAttribute]public int Order;
	[JsonFx.Json.JsonMemberAttribute]public Vector3 Offset = Vector3.zero;
	
	[JsonFx.Json.JsonMemberAttribute]public Vector3 gizmoPos = Vector3.zero;
	[JsonFx.Json.JsonMemberAttribute]public Vector3 gizmoRot = Vector3.zero;
	[JsonFx.Json.JsonMemberAttribute]public Vector3 gizmoScale = Vector3.one;
}


[JsonFx.Json.JsonOptInAttribute]
public class _JModifier {

	[JsonFx.Json.JsonMemberAttribute]public string modifier_name;
	[JsonFx.Json.JsonMemberAttribute]public _JCommonValues common_values;
	[JsonFx.Json.JsonMemberAttribute]public _JModifierValue[] modifier_values;
}

[JsonFx.Json.JsonOptInAttribute]
public class _JStyle  {
	
	[JsonFx.Json.JsonMemberAttribute]public string[] material_names; // ChectCase: count == content
	[JsonFx.Json.JsonMemberAttribute]public int font_size;
	[JsonFx.Json.JsonMemberAttribute]public string font_name;
	[JsonFx.Json.JsonMemberAttribute]public _JExtrusion extrusion;
	[JsonFx.Json.JsonMemberAttribute]public _JTextureMapping texture_mapping;
	[JsonFx.Json.JsonMemberAttribute]public bool mega_modify_object;
	[JsonFx.Json.JsonMemberAttribute]public _JModifier[] mega_modifiers;
}
