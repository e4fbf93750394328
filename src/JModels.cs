/// <summary>
/// Holds the array of model records, one JModelInfo per model.
/// </summary>
public class JModels
{
	public JModelInfo[] models;
}
