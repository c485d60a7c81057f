/// <summary>
/// 语言, named like the files in Resources/Languages
/// </summary>
public enum Language
{
    chinese,
    english,
    traditionalchinese,
}
