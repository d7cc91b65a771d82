/*
 * Holds the program's user-facing messages as two-entry string arrays, with English at index 0 and
 * Russian at index 1. The lang field picks between them once Init has read Program.Cultur. Many
 * entries are composite format strings whose {n} placeholders are filled by String.Format, as
 * LogManager.Log does when it is given arguments. Others are Windows Forms file-dialog filters
 * split by '|', or fragments that start with a line break or end with a space so they can be
 * joined to other text by concatenation. Every array here has exactly two entries, so an index of
 * 0 or 1 stays in range.
 */
namespace Zenvofen.SelvaTec
{
  /// <summary>
  /// Static, so the tables and the chosen language are shared across the whole process. The arrays
  /// are built by static field initializers and exist before Init runs.
  /// </summary>
  internal static class Lang
  {
    /// <summary>
    /// Index into the message arrays: 0 selects English and 1 selects Russian. It defaults to 0
    /// until Init runs, so a message read before then comes out in English.
    /// </summary>
    public static int lang;

    /// <summary>
    /// Sets lang from Program.Cultur; it has to run before any message is read if the Russian texts
    /// are wanted.
    /// </summary>
    public static void Init()
    {
      // Only a Cultur of exactly 0 gives English. Any other value, including negatives or numbers
      // above 1, maps to Russian, so Init only ever stores 0 or 1.
      if (Program.Cultur == 0)
      {
        lang = 0;
      }
      else
      {
        lang = 1;
      }
    }

    /// <summary>
    /// Takes three arguments: device name {0}, version {1} and template {2}. String.Format throws a
    /// FormatException if fewer than three are passed. With "X", "2.1" and "T" the English text
    /// reads "Connected device X version 2.1. Would you like to load matching template T?".
    /// </summary>
    public static string[] Warn0001 = new[] {"Connected device {0} version {1}. Would you like to load matching template {2}?", "Подключено устройство {0} версии {1}. Загрузить соответсвующий шаблон {2}?"};
    /// <summary>
    /// The \r\n pairs are Windows line breaks, so a message box shows this text on more than one
    /// line. Takes the device {0} and its version {1}.
    /// </summary>
    public static string[] Warn0002 = new[] {"The device {0} of version {1} is connected.\r\nThe matching template is already selected, use the Upload and Download buttons to upload and download settings.", "Подключено устройство {0} версии {1}. \r\nСоответсвующий шаблон уже выбран, для чтения и записи настроек используйте кнопки Чтение и Запись."};
    /// <summary>
    /// Uses the same two placeholders as Warn0002. The Russian text begins with \r\n, so it is
    /// shown with a leading empty line.
    /// </summary>
    public static string[] Warn0003 = new[] {"The device {0} of version {1} is connected.\r\nNo matching template found. Update the version of NV PRO\r\nor contact support", "\r\nПодключено устройство {0} версии {1}. \r\nПодходящего шаблона не найдено. Обновите версию NV PRO \r\nили обратитесь в службу поддержки"};
    /// <summary>
    /// Here {0} is the device and {1} is the template, unlike Warn0001 where {1} is the version.
    /// Passing arguments in Warn0001's order would put the version where the template name belongs.
    /// </summary>
    public static string[] Warn0004 = new[] {"File for the device {0}.\r\nLoad the matching template {1}?", "\r\nФайл для устройства {0}. \r\nЗагрузить соответсвующий шаблон {1}?"};
    public static string[] Warn0005 = new[] {"File for the device {0}.\r\nNo matching template found. Update the version of NV PRO\r\nor contact support", "\r\nФайл для устройства {0}. \r\nПодходящего шаблона не найдено. Обновите версию NV PRO \r\nили обратитесь в службу поддержки"};
    /// <summary>
    /// Has no placeholders, so it can be shown as it stands without going through String.Format.
    /// </summary>
    public static string[] Warn0006 = new[] {"The device is not connected or does not support automatic name detection.\r\nCheck the connection or select the device from the list manually.", "\r\nУстройство не подключено или не поддерживает автоматическое определение типа.\r\nПроверьте подключение или самостоятельно выберите устройство из списка."};
    /// <summary>
    /// The single {0} is the device name to pick from the list; only one argument is read.
    /// </summary>
    public static string[] Warn0007 = new[] {"Unfortunately, the program could not automatically determine in which template the given file was saved.\r\nTry manually selecting the device {0} from the list or try an older version of the program", "\r\nК сожалению, программе не удалось автоматически определить, в каком шаблоне сохранен данный файл. \r\nПопробуйте вручную выбрать устройство {0} из списка или попробуйте более старую версию программы"};
    /// <summary>
    /// Same texts as Warn2008, but the two are separate arrays, so editing one leaves the other
    /// unchanged.
    /// </summary>
    public static string[] Warn0008 = new[] {"COM port is busy", "COM порт занят"};
    public static string[] Warn0009 = new[] {"This device is not in communication with the GPRS server", "Такого устройства нет на связи с GPRS сервером"};
    /// <summary>
    /// Success and failure messages for transfers. In English "Upload" pairs with the Russian for
    /// reading from the device and "Download" with writing to it, as Warn0013 and Warn0016 show.
    /// </summary>
    public static string[] Warn0010 = new[] {"Data successfully read from device", "Данные успешно прочитаны из устройства"};
    public static string[] Warn0011 = new[] {"Incorrect data", "Неправильные данные"};
    public static string[] Warn0012 = new[] {"Connection was interrupted by the user", "Соединение прервано пользователем"};
    public static string[] Warn0013 = new[] {"Upload failed, no response from device", "Чтение неудачно, нет ответа от устройства"};
    public static string[] Warn0014 = new[] {"Upload failed. Check if the device is communicating with the GPRS server and try again.", "Чтение неудачно. Проверьте, находится ли устройство на связи с GPRS сервером и повторите попытку."};
    public static string[] Warn0015 = new[] {"Data successfully transferred to the device", "Данные успешно переданы в устройство"};
    public static string[] Warn0016 = new[] {"Download failed, no response from device", "Запись неудачна, нет ответа от устройства"};
    public static string[] Warn0017 = new[] {"Download failed. Check if the device is communicating with the GPRS server and try again.", "Запись неудачна. Проверьте, находится ли устройство на связи с GPRS сервером и повторите попытку."};
    /// <summary>
    /// Identical in both languages to Warn0022; they are separate arrays.
    /// </summary>
    public static string[] Warn0019 = new[] {"No response from device", "Нет ответа от устройства"};
    public static string[] Warn00191 = new[] { "No response from server", "Нет ответа от сервера" };
    public static string[] Warn0020 = new[] {"No response from device. Check if the device is communicating with the GPRS server and try again.", "Нет ответа от устройства. Проверьте, находится ли устройство на связи с GPRS сервером и повторите попытку."};
    public static string[] Warn0021 = new[] {"No response from GPRS server. Check a settings.", "Нет ответа от GPRS сервера. Проверьте настройки"};
    public static string[] Warn0022 = new[] {"No response from device", "Нет ответа от устройства"};
    public static string[] Warn0023 = new[] { "App started", "Приложение запущено" };
    
    /// <summary>
    /// The eight-character rule exists only in this text; nothing in this class checks a password's
    /// length.
    /// </summary>
    public static string[] Warn1001 = new[] {"The password field must be 8 characters", "В поле пароль должно быть 8 символов"};
    /// <summary>
    /// A file-dialog filter: a shown description, then '|', then the pattern the dialog matches, in
    /// the form FileDialog.Filter reads.
    /// </summary>
    public static string[] Warn1002 = new[] {"Text file (*.txt)|*.txt", "Текстовый файл (*.txt)|*.txt"};
    public static string[] Warn1003 = new[] {"Could not write log file {0}", "Не удалось записать файл журнала {0}"};
    public static string[] Warn1004 = new[] {"Incorrect password", "Неверный пароль"};
    public static string[] Warn1005 = new[] {"Passwords do not match", "Пароли не совпадают"};
    public static string[] Warn1006 = new[] {"New password not entered", "Не введен новый пароль"};
    public static string[] Warn1007 = new[] {"Enter the phone number to which the SMS will be sent", "Введите телефонный номер, на который будет выслано SMS"};
    /// <summary>
    /// The 10-20 minute duration is literal text; nothing here computes it.
    /// </summary>
    public static string[] Warn1008 = new[] {"Are you sure you want to upgrade? The execution of the command will take 10-20 minutes. At this time, the transmitter will be unavailable.", "Уверены, что хотите обновить версию? Выполнение команды займет 10-20 минут. В это время передатчик будет недоступен."};
    /// <summary>
    /// The example file name is only part of the message and is not parsed here.
    /// </summary>
    public static string[] Warn1009 = new[] {"Invalid file name. Example: 8704v06_02_51.hhx", "Неверно указано название файла. Пример: 8704v06_02_51.hhx"};
    public static string[] Warn1010 = new[] { "Password change", "Изменение пароля" };
    public static string[] Warn1011 = new[] {"Are you sure you want to reload device? The execution of the command will take 3-5 minutes. At this time, the transmitter will be unavailable.", "Уверены, что хотите перезапустить устройство? Перезагрузка займет 3-5 минут. В это время передатчик будет недоступен."};
    
    /// <summary>
    /// Ends in a space and has no placeholder, so a folder path joins it by concatenation rather
    /// than String.Format.
    /// </summary>
    public static string[] Warn2001 = new[] {"No available templates found in the folder ", "Не найдено ни одного доступного шаблона в папке "};
    /// <summary>
    /// The file {0} comes first, and the second value {1} is shown in parentheses after it.
    /// </summary>
    public static string[] Warn2002 = new[] {"Incorrect xml file {0} ({1})", "Неправильный xml файл {0} ({1})"};
    public static string[] Warn2003 = new[] {"Incorrect template  {0} ({1})", "Неправильный шаблон {0} ({1})"};
    public static string[] Warn2004 = new[] {"Can not open file {0} ({1})", "Невозможно открыть файл {0} ({1})"};
    /// <summary>
    /// The single quotes around {0} are literal characters in a format string, so the template name
    /// appears between them.
    /// </summary>
    public static string[] Warn2005 = new[] {"Loading template '{0}' from {1}", "Загрузка шаблона '{0}' из {1}"};
    public static string[] Warn2006 = new[] {"(new)", "(новый)"};
    public static string[] Warn2007 = new[] {"Connecting to device...", "Соединение с устройством..."};
    public static string[] Warn2008 = new[] {"COM port is busy", "COM порт занят"};
    public static string[] Warn2009 = new[] {"Device not found", "Устройство не обнаружено"};
    /// <summary>
    /// Each description|pattern pair is one dialog entry, and FilterIndex counts the pairs from 1.
    /// The Russian pattern joins *.nvp and *.bak with ';', so a single entry matches both
    /// extensions.
    /// </summary>
    public static string[] Warn2010 = new[] {"Settings file (*.nvp)|*.nvp|All files (*.*)|*.*", "Файл настроек (*.nvp;*.bak)|*.nvp;*.bak|Все файлы (*.*)|*.*"};
    /// <summary>
    /// Three pairs: configuration, text and all files. Only the pattern after each '|' decides
    /// matching; the text before it is just displayed.
    /// </summary>
    public static string[] Warn2011 = new[] { "The configuration file (*.csv;*nvp)|*.csv;*.nvp|Text(*.txt)|*.txt|All files (*.*)|*.*", "Файл настроек (*.csv;*.nvp)|*.csv;*.nvp|Текстовый (*.txt)|*.txt|Все файлы (*.*)|*.*" };
    /// <summary>
    /// The English entry matches Warn2011's. The Russian entry lists the .txt pattern first, so
    /// with FilterIndex 1 the dialog starts on text files.
    /// </summary>
    public static string[] Warn2011txt = new[] { "The configuration file (*.csv;*nvp)|*.csv;*.nvp|Text(*.txt)|*.txt|All files (*.*)|*.*", "Файл настроек (*.txt;*nvp)|*.txt;*.nvp|csv (*.csv)|*.csv|Все файлы (*.*)|*.*" };
    /// <summary>
    /// Four placeholders in order: dump size {0}, file {1}, template size {2} and template name
    /// {3}.
    /// </summary>
    public static string[] Warn2012 = new[] {"The size of dump {0} in the file {1} exceeds the specified size {2} in the template {3}", "Размер дампа {0} в файле {1} превышает указанный размер {2} в шаблоне {3}"};
    public static string[] Warn2013 = new[] {"No data to save. Open the file, create a new one, or download data from the device.", "Нет данных для сохранения. Откройте файл, создайте новый или загрузите данные из устройства."};
    public static string[] Warn2014 = new[] {"Save changes?", "Сохранить изменения?"};
    public static string[] Warn2015 = new[] {"Save changes to file {0}?", "Сохранить изменения в файле {0}?"};
    public static string[] Warn2016 = new[] {"The event buffer of the device will be cleared. Continue?", "Буфер событий устройства будет очищен. Продолжить?"};
    public static string[] Warn2017 = new[] {"Incorrect xml file {0} ({1})", "Неправильный xml файл {0} ({1})"};
    /// <summary>
    /// The English text has no trailing space and the Russian one does, so concatenated text sits
    /// flush in English and one space apart in Russian.
    /// </summary>
    public static string[] Warn2018 = new[] { "Device name:", "Тип устройства: "};
    public static string[] Warn2019 = new[] { "Files:", "Файлы:" };
    /// <summary>
    /// Has no placeholder and is shown as it stands.
    /// </summary>
    public static string[] Warn2020 = new[] { "Can't find file config (cfg). App will be closed", "Не найден файл конфигурации приложения. Приложение будет закрыто" };
    public static string[] Warn2021 = new[] { "The configuration file (*.csv)|*.csv|Text(*.txt)|*.txt|All files (*.*)|*.*", "Файл таблицы (*.csv)|*.csv|Текстовый (*.txt)|*.txt|Все файлы (*.*)|*.*" };
    /// <summary>
    /// Same filter pairs as Warn2021 in English. The Russian version puts the text pattern first.
    /// </summary>
    public static string[] Warn2021txt = new[] { "The configuration file (*.csv)|*.csv|Text(*.txt)|*.txt|All files (*.*)|*.*", "Файл текст (*.txt)|*.txt|Таблица (*.csv)|*.csv|Все файлы (*.*)|*.*" };


    /// <summary>
    /// Dump-file messages. Most take the file path as {0}; where a {1} appears it is printed in
    /// parentheses after the path.
    /// </summary>
    public static string[] Warn3001 = new[] {"Loading dump from file {0}", "Загрузка дампа из файла {0}"};
    public static string[] Warn3002 = new[] {"An attempt to read the dump {0} in the old format", "Попытка прочитать дамп {0} в старом формате"};
    public static string[] Warn3003 = new[] {"Incorrect format of file {0}", "Невернный формат файла {0}"};
    public static string[] Warn3004 = new[] {"Can not read file {0} ({1})", "Невозможно прочитать файл {0} ({1})"};
    public static string[] Warn3005 = new[] {"Can not open file {0} to read the dump ({1})", "Невозможно открыть файл {0} для чтения дампа ({1})"};
    public static string[] Warn3006 = new[] {"Checking file {0}", "Проверка файла {0}"};
    public static string[] Warn3007 = new[] {"Invalid format of file {0}", "Невернный формат файла {0}"};
    public static string[] Warn3008 = new[] {"An NVP settings file with the same name is not for this device. Overwrite it? Previously recorded information in this file will be lost.", "Файл настроек NVP с одноименным названием не для этого устройства. Перезаписать его? Ранее записанная в этот файл информация будет потеряна."};
    public static string[] Warn3009 = new[] {"An NVP file with the same name is not for this device. Overwrite it?", "Файл NVP с одноименным названием не для этого устройства. Перезаписать его?"};
    /// <summary>
    /// This one and Warn3011 both take just the target file name as {0}.
    /// </summary>
    public static string[] Warn3010 = new[] {"Saving dump to file {0}", "Сохранение дампа в файл {0}"};
    public static string[] Warn3011 = new[] {"Dump was saved to file {0}", "Дамп сохранен в файл {0}"};
    public static string[] Warn3012 = new[] {"Can not download to file {0} ({1})", "Невозможно записать в файл {0} ({1})"};
    public static string[] Warn3013 = new[] {"Can not open file {0} for dump uploading", "Невозможно открыть файл {0} для записи дампа"};

    public static string[] Warn4001 = new[] {"Upload failed", "Запись неудачна"};
    public static string[] Warn4002 = new[] {"Devise online", "Устройство на связи"};
    public static string[] Warn4003 = new[] {"The device does not support name detection", "Устройство не поддерживает опеределение типа"};
    public static string[] Warn40031 = new[] {"The device not answer", "Устройство не отвечает"};
    /// <summary>
    /// With 3 and 12 the English text becomes "Can not read block1 3 / 12".
    /// </summary>
    public static string[] Warn4004 = new[] {"Can not read block1 {0} / {1}", "Невозможно прочитать блок1 {0}/{1}"};
    /// <summary>
    /// The English text has two placeholders and the Russian none. String.Format ignores extra
    /// arguments, so the same call works for both languages, but the Russian output leaves the
    /// numbers out.
    /// </summary>
    public static string[] Warn40043 = new[] {"Can not read block1 {0} / {1}", "Не то устройство"};
    public static string[] Warn40041 = new[] {"Can not read block1", "Неправильный пароль установщика"};
    public static string[] Warn40042 = new[] {"Can not read block1", "Не то устройство"};
    /// <summary>
    /// Takes the same two values as Warn4004, so one argument pair serves both messages.
    /// </summary>
    public static string[] Warn4005 = new[] {"Invalid checksum of the block {0} / {1}", "Неверная контрольная сумма блока {0}/{1}"};
    public static string[] Warn4006 = new[] {"Uploading device data...", "Чтение данных устройства..."};
    public static string[] Warn4007 = new[] {"Incorrect data on the number of dump block settings", "Некорректные данные о числе блоков дампа настроек"};
    /// <summary>
    /// {1:X} writes the number as uppercase hexadecimal with no prefix, and the literal "0x" before
    /// it supplies one. With 1024 and 256 the English text ends "(1024 by 0x100)".
    /// </summary>
    public static string[] Warn4008 = new[] {"Device data were successfully read ({0} by 0x{1:X})", "Данные устройства успешно прочтены ({0} по 0x{1:X})"};
    public static string[] Warn4009 = new[] {"It is not possible to obtain data on the number of blocks", "Невозможно получить данные о количестве блоков"};
    public static string[] Warn4010 = new[] {"Upload interrupted by user", "Чтение прервано пользователем"};
    public static string[] Warn4011 = new[] {"Downloading data to device...", "Запись данных в устройство..."};
    public static string[] Warn4012 = new[] {"Downloading was interrupted by the user", "Запись прервана пользователем"};
    public static string[] Warn4013 = new[] {"The installer code does not match", "Неправильный пароль установщика"};
    /// <summary>
    /// {2} is placed between single quotes, so an empty response shows as ''.
    /// </summary>
    public static string[] Warn4014 = new[] {"Can not download block {0} / {1} (response from device: '{2}')", "Невозможно записать блок {0}/{1} (ответ от устройства: '{2}')"};
    /// <summary>
    /// Uses the same {1:X} hexadecimal form as Warn4008.
    /// </summary>
    public static string[] Warn4015 = new[] {"The data was successfully transferred to the device ({0} by 0x{1:X})", "Данные успешно переданы в устройство ({0} по 0x{1:X})"};
    public static string[] Warn4016 = new[] {"Uploading failed", "Чтение неудачно"};
    /// <summary>
    /// X4 pads to at least four uppercase hex digits. With 26 and 4660 the text is "crc 001A 1234".
    /// </summary>
    public static string[] Warn40161 = new[] {"crc {0:X4} {1:X4}", "crc {0:X4} {1:X4}"};
    public static string[] Warn4017 = new[] {"Can not transfer data on the number of blocks (response from the device: '{0}')", "Невозможно передать данные о количестве блоков (ответ от устройства: '{0}')"};

    public static string[] Warn4018 = new[] {"Read the full device dump...", "Чтение полного дампа устройства..."};
    /// <summary>
    /// With 4096 the English text ends "(4096 b)"; in the Russian text the unit follows the number
    /// with no space.
    /// </summary>
    public static string[] Warn4019 = new[] {"The complete device dump was successfully read ({0} b)", "Полный дамп устройства успешно прочтены ({0}б)"};

    public static string[] Warn4020 = new[] {"Uploading device events...", "Чтение событий устройства..."};
    /// <summary>
    /// Identical to Warn4021 in both languages.
    /// </summary>
    public static string[] Warn4021 = new[] {"Events uploading was interrupted by user", "Чтение событий прервано пользователем"};
    public static string[] Warn4022 = new[] {"Events uploading was interrupted by user", "Чтение событий прервано пользователем"};
    public static string[] Warn4023 = new[] { "Device events were successfully uploaded ({0} b)", "События устройства успешно прочтены ({0}б)" };

    public static string[] Warn4024 = new[] {"Clear the event buffer of the device...", "Очистка буфера событий устройства..."};
    public static string[] Warn4025 = new[] {"The device's event buffer is cleared.", "Буфер событий устройства очищен."};
    public static string[] Warn4026 = new[] {"An error occurred while trying to clear the device's buffer.", "Ошибка при попытке очистить буфер устройства."};

    public static string[] Warn4027 = new[] {"Read event buffer from device...", "Чтение буфера событий устройства..."};

    /// <summary>
    /// {0} is placed inside parentheses after the fixed text.
    /// </summary>
    public static string[] Warn5001 = new[] {"Error communicating with port ({0})", "Ошибка обмена с портом ({0})"};
    public static string[] Warn5002 = new[] {"Port timeout period exceeded", "Превышено время ожидания порта"};
    /// <summary>
    /// Two placeholders separated by '/', formatted the same way as Warn4004.
    /// </summary>
    public static string[] Warn50021 = new[] { "Port timeout period exceeded {0}/{1}", "Чтение событий неудачно {0}/{1}"};
    public static string[] Warn5003 = new[] {"Opening a port...", "Открытие порта..."};
    public static string[] Warn50031 = new[] { "Opening a port...", "Открытие порта1..." };
    /// <summary>
    /// {0} follows "on", so the port name is inserted there.
    /// </summary>
    public static string[] Warn5004 = new[] {"Connecting to a device on {0}...", "Соединение с устройством на {0}..."};
    public static string[] Warn5005 = new[] {"Port {0} is busy with another application", "Порт {0} занят другим приложением"};
    public static string[] Warn5006 = new[] {"Can not open port {0} ({1})", "Не удается открыть порт {0} ({1})"};
    public static string[] Warn5007 = new[] {"There is no moden on port {0}", "На порту {0} модем не обнаужен"};
    public static string[] Warn5008 = new[] {"The phone number of the device is missing", "Не указан телефонный номер устройства"};
    /// <summary>
    /// {0} is the number being dialled.
    /// </summary>
    public static string[] Warn5009 = new[] {"Calling number {0}...", "Набор номера {0}..."};
    public static string[] Warn5010 = new[] {"Call was interrupted by the user", "Звонок прерван пользователем"};

    /// <summary>
    /// The \" escapes put real quote marks in the output, so {0}=\"{1}\" becomes, for example,
    /// ver="abc".
    /// </summary>
    public static string[] Warn6001 = new[] {"Incorrect format of version model {0}=\"{1}\" ({2})", "Неверный формат версии модели {0}=\"{1}\" ({2})"};
    public static string[] Warn6002 = new[] { "Wrong template: ", "Неправильный3 шаблон: "};
    public static string[] Warn6003 = new[] {"Errors found in the downloaded dump. Damaged fields are assigned default values.", "В загруженном дампе обнаружены ошибки. Поврежденным полям присвоены значения по умолчанию."};
    public static string[] Warn6004 = new[] {"The connected device does not match the one selected in the program.\r\nOn the Select Device tab, select the device that is connected.", "\r\nПодключенное устройство не соответствует выбранному в программе. \r\nНа вкладке Выбор устройства выберите то устройство, которое подключено."};
    public static string[] Warn6005 = new[] { "Wrong device ", "Не то устройство "};
    public static string[] Warn6006 = new[] {"Attempt to download a dump file for the template '{0}' in template '{1}'", "Попытка загрузить файл дампа для шаблона '{0}' в шаблон '{1}'"};
    /// <summary>
    /// Identical to Warn6006 in both languages.
    /// </summary>
    public static string[] Warn6007 = new[] {"Attempt to download a dump file for the template '{0}' in template '{1}'", "Попытка загрузить файл дампа для шаблона '{0}' в шаблон '{1}'"};
    public static string[] Warn6008 = new[] {"This file is not suitable for this device", "Данный файл не подходит для данного устройства"};
    /// <summary>
    /// Messages about the GPRS server and the device's link to it.
    /// </summary>
    public static string[] Warn7001 = new[] {"Getting connected accounts list", "Получение списка объектов на связи"};
    public static string[] Warn7002 = new[] {"No server connection", "Нет связи с сервером"};
    public static string[] Warn7003 = new[] {"There are no accounts", "Нет ни одного объекта"};
    public static string[] Warn7004 = new[] {"Total:", "Всего:"};
    /// <summary>
    /// Starts with a line break and ends with a space, so it is a fragment joined between other
    /// text, not a whole message.
    /// </summary>
    public static string[] Warn7005 = new[] { "\r\nRequest sending ", "\r\nОтправка запроса "};
    public static string[] Warn7006 = new[] {"Downloading data to device...", "Запись данных в устройство..."};
    public static string[] Warn7007 = new[] {"No response from GPRS server, check settings", "Нет ответа от GPRS сервера, проверьте настройки"};
    public static string[] Warn7008 = new[] {"The device is not in communication with the GPRS server", "Устройства нет на связи с GPRS сервером"};
    public static string[] Warn7009 = new[] {"The device is armed, programming is not possible.", "Устройство на охране, программирование невозможно."};
    public static string[] Warn7010 = new[] {"Incorrect installer code", "Неверный пароль установщика"};
    public static string[] Warn7011 = new[] {"The data was sent with an error, please try again", "Данные переданы с ошибкой, повторите попытку"};
    public static string[] Warn7012 = new[] {"Partial downloading is unsuccessful, all settings need to be downloaded", "Частичная запись неудачна, необходима запись всех настроек"};
    public static string[] Warn7013 = new[] {"Getting the device name...", "Получение типа устройства..."};
    public static string[] Warn7014 = new[] {"Data received with an error, please try again", "Данные приняты с ошибкой, повторите попытку"};
    public static string[] Warn7015 = new[] {"Uploading data from device...", "Чтение данных из устройства..."};
    /// <summary>
    /// Same fragment shape as Warn7005: a leading break and a trailing space.
    /// </summary>
    public static string[] Warn7016 = new[] { "\r\nCompletely read ", "\r\nПрочтено полностью "};
    public static string[] Warn7017 = new[] { "\r\nNot enough ", "\r\nНе хватает " };
    public static string[] Warn7018 = new[] {"Request sending", "Отправка запроса"};
    public static string[] Warn70181 = new[] { "Touch the key TM", "Приложите ключ TM" };
    public static string[] Warn7019 = new[] {"No response from the device. Check if the device is communicating with the GPRS server and try again.", "Нет ответа от устройства. Проверьте, находится ли устройство на связи с GPRS сервером и повторите попытку."};
    public static string[] Warn7020 = new[] {"Command sending", "Отправка команды"};
    /// <summary>
    /// A fragment shaped like Warn7005.
    /// </summary>
    public static string[] Warn7021 = new[] { "\r\nCommand sending ", "\r\nОтправка команды " };
    public static string[] Warn7022 = new[] {"Command successfully sent", "Команда отправлена успешно."};
    public static string[] Warn7023 = new[] {"Incorrect password of server", "Неверный пароль сервера"};
    public static string[] Warn7024 = new[] {"No changes. All settings will be recorded", "Изменений нет. Будут записаны все настройки"};
    /// <summary>
    /// Ends with a colon and has no placeholder, so a count has to be joined by concatenation.
    /// </summary>
    public static string[] Warn7025 = new[] {"Number of changed blocks:", "Количество измененных блоков:"};
    public static string[] Warn7026 = new[] {"The connected device does not match the one selected in the program. Click Device name.", "Подключенное устройство не соответствует выбранному в программе. Нажмите Тип устройства."};
    public static string[] Warn7027 = new[] {"The connected device does not match the one selected in the program. Click Device name.", "На связи расширитель. Отправьте команду Откл.204 (укажите адрес и порт сервера)."};
    public static string[] Warn70271 = new[] {"The connected device does not match the one selected in the program. Click Device name.", "Ключ не был опознан, вышло время ожидания, повторите попытку"};
    public static string[] Warn7028 = new[] { "Getting the device name...", "Чтение журнала..." };
    public static string[] Warn7029 = new[] { "Getting the device name...", "Журнал пуст" };

    /// <summary>
    /// Account sign-up and password-reset messages.
    /// </summary>
    public static string[] Warn7101 = new[] { "Sign Up", "Регистрация аккаунта" };
    public static string[] Warn7102 = new[] { "Sign Up Error", "Регистрация неудачна" };
    /// <summary>
    /// {0} is the account name in both languages.
    /// </summary>
    public static string[] Warn7103 = new[] { "Sign Up {0} OK.", "Аккаунт {0} зарегистрирован успешно." };
    public static string[] Warn7104 = new[] { "The login field must be 2 characters or more", "В поле логин должно быть не менее 2-х символов" };
    public static string[] Warn7105 = new[] { "Sign Up OK.", "Аккаунт зарегистрирован успешно." };
    public static string[] Warn7106 = new[] { "The login field must be 2 characters or more", "Поле почта не должно быть пустым" };
    public static string[] Warn7107 = new[] { "Change password", "Изменение пароля" };
    public static string[] Warn7108 = new[] { "Reset password", "Сброс пароля" };
    public static string[] Warn7109 = new[] { "Sign Up", "Пароль изменен" };
    public static string[] Warn7110 = new[] { "Sign Up Error", "Не удалось изменить пароль" };
    public static string[] Warn7111 = new[] { "Sign Up", "Пароль сброшен, проверьте почту" };
    public static string[] Warn7112 = new[] { "Sign Up Error", "Не удалось сбросить пароль" };
    /// <summary>
    /// {0} is the hints file and {1} goes in parentheses after it.
    /// </summary>
    public static string[] Warn8001 = new[] {"Can't open file hints {0} ({1})", "Невозможно открыть файл с подсказками {0} ({1})"};
    public static string[] Warn9001 = new[] {"Show codes", "Показать коды"};

    /// <summary>
    /// The A-numbered entries concern a TM key: waiting for it, touching it, and copying it to the
    /// clipboard.
    /// </summary>
    public static string[] WarnA001 = new[] { "Getting connected accounts list", "Получение ключа ТМ" };
    public static string[] WarnA002 = new[] { "Key has copied to buffer", "Ключ получен и скопирован в буфер обмена" };
    public static string[] WarnA003 = new[] { "Press Close and insert key to textbox", "Нажмите Закрыть и вставьте его в ячейку" };
    public static string[] WarnA004 = new[] { "Waiting for TM", "Ожидание ключа ТМ" };
    public static string[] WarnA005 = new[] { "Key has copied", "Ключ скопирован" };
    public static string[] WarnA006 = new[] { "Touch your key", "Приложите ключ ТМ" };
    public static string[] WarnA007 = new[] { "If the app don't react to the key then device don't support this functional", "Если программа не реагирует на ключ, то версия устройства не поддерживает данную функцию. " };
    public static string[] WarnA008 = new[] { "If the device don't react to the key then device don't support this functional", "Если устройство не реагирует на ключ, то версия устройства не поддерживает данную функцию. " };

    /// <summary>
    /// The only entry split across two source lines. The comma after the English text separates the
    /// two items, so it still has exactly two entries.
    /// </summary>
    public static string[] WarnA009 = new[] { "To enable remote programming from WEB Pro, you must set an installer password.\r\nOtherwise, the Allow programming from WEB Pro checkbox will be unchecked.\r\nIf you do not plan to use remote programming from WEB Pro, click OK. ",
        "Для возможности удаленного программирования из WEB Pro необходимо задать пароль установщика.\r\nИначе флажок Разрешить программирование из WEB Pro будет снят.\r\nЕсли не планируете удаленное программирование из WEB Pro, нажмите ОК."};

  }
}
