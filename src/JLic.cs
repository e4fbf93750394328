// Licence record kept in the config file (GUIController.CheckConfig).
public class JLic
{
	public string username;
	public string macid;
	public string product;
	public string actdate;
	public string edate;
	public int dayspassed;
}
