/// <summary>
/// Holds the single shared JSONManager that the JSON parsers call.
/// </summary>
public class JMng

{

	public static JSONManager _JMng = new JSONManager();

}
