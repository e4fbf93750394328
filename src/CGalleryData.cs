/*
 * Holds model and subject data: two components that keep a listed item's fields on its scene
 * object, and plain classes that LitJson fills by field name from server JSON.
 */
using UnityEngine;

using LitJson;

public class CModelBundle : MonoBehaviour
{
	public int    mModelId;
	public string mModelName;
	public string mDescription;
	public string mUrl;
	public bool   mIsAnimated;
    public bool mIsOpen;
    public bool mIsFree;
}

public class CSubjectBundle : MonoBehaviour
{
    public int mSubjectId;
    public string mSubjectName;
}


public class JElabSubjects
{
    public bool purchased;
    public JElabSubject[] subjects;
}

public class JElabSubject
{
    public int subject_id;
    public string subject_name;
}

public class JElabModels
{
    public int subject_id;
    public string subject_name;
    public JElabModel[] models;
}

/// <summary>
/// Shape of a getdata reply. The field names must match the JSON keys exactly, or LitJson leaves
/// the fields at their defaults.
/// </summary>
public class JElabModel
{
    public int model_id;
    public string model_name;
    public string title;
    public string description;
    public string url;
    public bool is_animated;
    public bool is_purchased;
}
