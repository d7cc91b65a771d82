/*
 * Holds the Russian help and about texts as static strings and joins the two help parts into the
 * text shown to the user.
 */
namespace SylaRa
{
  internal class StrHelp
  {
    /// <summary>
    /// Written with CR LF pairs, but GetStrHelp strips them all, so this part always shows as one
    /// unbroken paragraph.
    /// </summary>
    public static string strHelp1 = "     Предварительно необходимо запрограммировать контрольную панель (GSM-передатчик) с помощью программы NV Pro, \r\nв которой должно быть назначено соответствие входам и выходам Риэлта  \r\n(вкладка Входы - находится на модуле - Риэлта). \r\nЕсли планируется управление с радиобрелоков, то в передатчике предварительно должны быть запрограммированы пользователи с назначенными кодами и правами. \r\n";
    /// <summary>
    /// A verbatim string keeps its line breaks and leading spaces exactly as typed, and they reach
    /// the user unchanged.
    /// </summary>
    public static string strHelp2 =
@"     
     Пользователей можно добавить с клавиатуры (*5+мастер код) или с помощью NV PRO. 
    Включите передатчик, выберите COM порт и нажмите кнопку Подключиться.
    После успешного подключения на панели слева отобразятся подключенные координаторы (БРШС). На панели справа - извещатели.
    Для записи извещателей нажмите кнопку Начать связывание.    
    Для привязки извещателя к зоне, выходу, пользователю или сенсору дважды кликните в столбце ZenvoFen. 
    Для изменения параметров извещателя кликните на нем правой кнопкой и нажмите Открыть. 
    Изменить некоторые настройки контрольной панели можно кликнув на название панели в левом верхнем углу.
      
";
    /// <summary>
    /// Built once, on first use of the class, from the name and version in ConstApp, so changing
    /// those constants changes this text.
    /// </summary>
    public static string StrAbout = string.Concat(new string[]
            {
      "\r\n",
      ConstApp.StrName,
      " версия ",
      ConstApp.StrVersion,
      "\r\n\r\nПрограмма предназначена для настройки радиоизвещателей Риэлта, подключаемых к GSM передатчикам ZenvoFen\r\n\r\nООО «Dalvivan» \r\nwww.vendor.example\r\nE-mail: info@vendor.example\r\nSkype: vendor.tech, vendor.sales\r\nТел.: (000) 000-000"
            });
    /// <summary>
    /// Returns strHelp1 with every newline and carriage return removed, followed by strHelp2
    /// unchanged.
    /// </summary>
    public static string GetStrHelp()
    {
      return strHelp1.Replace("\n", "").Replace("\r", "") + strHelp2;
    }
  }
}
