/*
 * Wraps LitJson.JsonMapper behind the same ToObject, ToJson and RegisterImporter calls, after the
 * static constructor has registered number conversions. The constructor runs before the first use
 * of any member of this class, so direct calls to LitJson.JsonMapper made earlier do not get these
 * conversions.
 */
using LitJson;

/// <summary>
/// JSONのコンバータ
/// </summary>
public class JsonMapper
{
	//------------------------------------------------------------------------------
	/// <summary>
	/// コンストラクタ
	/// </summary>
	//------------------------------------------------------------------------------
	static JsonMapper()
	{
		// Floats and longs are written as doubles, which hold whole numbers exactly only up to 2
		// to the 53rd.
		LitJson.JsonMapper.RegisterExporter<float>((obj, writer) => {
			writer.Write(System.Convert.ToDouble(obj));
		});
		LitJson.JsonMapper.RegisterExporter<long>((obj, writer) => {
			writer.Write(System.Convert.ToDouble(obj));
		});
		LitJson.JsonMapper.RegisterExporter<long>((obj, writer) => {
			writer.Write(System.Convert.ToDouble(obj));
		});
		
		// JSON numbers that LitJson reads as double or int can then fill float and long fields.
		LitJson.JsonMapper.RegisterImporter<double, float>((input) => {
			return System.Convert.ToSingle(input);
		});
		LitJson.JsonMapper.RegisterImporter<int, long>((input) => {
			return System.Convert.ToInt64(input);
		});
	}
	
	//------------------------------------------------------------------------------
	/// <summary>
	/// JSON のデータをオブジェクトに変換（デシリアライズ）
	/// </summary>
	/// <param name="json">JSONフォーマット文字列</param>
	/// <typeparam name="T">デシリアライズするクラス型</typeparam>
	//------------------------------------------------------------------------------
	public static T ToObject<T>(string json)
	{
		return LitJson.JsonMapper.ToObject<T>(json);
	}
	
	//------------------------------------------------------------------------------
	/// <summary>
	/// オブジェクトを JSON のデータに変換（シリアライズ）
	/// </summary>
	/// <param name="obj">シリアライズするオブジェクト</param>
	//------------------------------------------------------------------------------
	public static string ToJson(object obj)
	{
		return LitJson.JsonMapper.ToJson(obj);
	}

	/// <summary>
	/// Calling this first runs the static constructor, so the conversions above are registered
	/// before the caller's importer.
	/// </summary>
	public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
	{
		LitJson.JsonMapper.RegisterImporter<TJson, TValue>(importer);
	}
}
