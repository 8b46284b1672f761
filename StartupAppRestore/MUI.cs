/*
 * Picks two user-interface strings for the current UI culture: a display name for the startup
 * applications item, and a yes/no reset prompt with one {0} placeholder. The shared instance is
 * created on the first read of Instance. Its constructor calls InitialMUIString, which asks
 * GetLanguage for a culture code and switches on that code, lower-cased, to fill both fields,
 * falling back to English. The strings are fixed at construction, so a UI culture change after the
 * first Instance read is not picked up.
 */
using System;
using System.Globalization;

namespace StartupAppRestore
{
    /// <summary>
    /// Holds the localized strings as instance fields. Instance is the shared way to reach them,
    /// but the public constructor lets a caller build a separate copy that runs the language lookup
    /// again.
    /// </summary>
    public class MUI
    {
        #region Singleton
        #region Field

        /// <summary>
        /// Shared instance; it stays null until the first read of Instance.
        /// </summary>
        private static MUI _pMUI = null;
        /// <summary>
        /// Lock object guarding creation of _pMUI, so two threads reading Instance at the same
        /// moment build only one MUI.
        /// </summary>
        private static object _pInstanceLock = new Object();
        #endregion

        #region Property

        /// <summary>
        /// Get class instance.
        /// </summary>
        public static MUI Instance
        {
            // Creation happens on the first read rather than at type load, so the language lookup
            // runs only when the strings are first needed.
            get
            {

                // This unlocked check avoids taking the lock on every read once the instance
                // exists.
                if (_pMUI == null)
                {
                    lock (_pInstanceLock)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (_pMUI == null)
                        {
                            _pMUI = new MUI();
                        }
                    }
                }
                return _pMUI;
            }
        }
        #endregion
        #endregion      

        #region Strings

        /// <summary>
        /// Prompt text with a {0} placeholder that callers fill with string.Format; filled with
        /// MUI_StartupApps in English it reads "Do you want to reset Startup applications to the
        /// default setting(s)?".
        /// </summary>
        private string _strCheckContent = string.Empty;
        /// <summary>
        /// Display name of the startup applications item in the chosen language, used as the {0}
        /// argument of the prompt.
        /// </summary>
        private string _strStartupApps = string.Empty;

        /// <summary>
        /// Fills both string fields once; the getters below only return what was set here.
        /// </summary>
        public MUI()
        {
            InitialMUIString();
        }

        public string MUI_CheckContent
        {
            get
            {
                return _strCheckContent;
            }
        }

        public string MUI_StartupApps
        {
            get
            {
                return _strStartupApps;
            }
        }

        public enum Language
        {
            en,
            nl,
            fr,
            de,
            it,
            ja,
            pt,
            es,
            sv,
            sc,
            tc,
            cs,
            da,
            fi,
            el,
            hu,
            no,
            pl,
            ru,
            tr,
            bg,
            hr,
            et,
            lv,
            lt,
            ro,
            sk,
            sl,
            kr
        }

        private void InitialMUIString()
        {
            // GetLanguage returns mixed case such as "pt-BR", so the code is lower-cased to
            // "pt-br" to match the all-lower-case labels below.
            string strFolderLanguageName = GetLanguage().ToLower();
            // English is assigned before the switch and again in the en and default branches, so
            // every path leaves both fields with usable text.
            _strCheckContent = "Do you want to reset {0} to the default setting(s)?";
            _strStartupApps = "Startup applications";
            // Each case sets both strings for one code; any code without a case falls to default
            // and gets English.
            switch (strFolderLanguageName)
            {
                case "ar":
                    _strStartupApps = "بدء تشغيل التطبيقات";
                    _strCheckContent = "هل تريد إعادة ضبط {0} على الإعداد(ات) الافتراضية؟";
                    break;
                case "bg":
                    _strStartupApps = "Приложения за стартиране";
                    _strCheckContent = "Искате ли да върнете {0} към настройката/настройките по подразбиране?";
                    break;
                case "cs":
                    _strStartupApps = "Aplikace při spouštění";
                    _strCheckContent = "Chcete resetovat {0} na výchozí nastavení?";
                    break;
                case "da":
                    _strStartupApps = "Startprogrammer";
                    _strCheckContent = "Vil du nulstille {0} til standardindstilling(er)?";
                    break;
                case "de":
                    _strStartupApps = "Autostartanwendungen";
                    _strCheckContent = "Möchten Sie die Standardwerte wiederherstellen {0}?";
                    break;
                case "el":
                    _strStartupApps = "Εκκίνηση εφαρμογών";
                    _strCheckContent = "Θέλετε να γίνει επαναφορά του {0} στην ή στις προεπιλεγμένες ρυθμίσεις;";
                    break;
                case "en":
                    _strStartupApps = "Startup applications";
                    _strCheckContent = "Do you want to reset {0} to the default setting(s)?";
                    break;
                case "es":
                    _strStartupApps = "Aplicaciones de inicio";
                    _strCheckContent = "¿Desea restablecer la configuración predeterminada de {0}?";
                    break;
                case "et":
                    _strStartupApps = "Käivitusrakendused";
                    _strCheckContent = "Kas soovite lähtestada üksuse {0} vaikeseade(te)le?";
                    break;
                case "fi":
                    _strStartupApps = "Käynnistettävät sovellukset";
                    _strCheckContent = "Haluatko nollata {0} oletusasetuksiinsa?";
                    break;
                case "fr":
                    _strStartupApps = "Applications de démarrage";
                    _strCheckContent = "Voulez-vous changer {0} aux paramètres par défaut ?";
                    break;
                case "hr":
                    _strStartupApps = "Aplikacije pri pokretanju";
                    _strCheckContent = "Želite li postavke {0} vratiti na zadane vrijednosti?";
                    break;
                case "hu":
                    _strStartupApps = "Induló alkalmazások";
                    _strCheckContent = "Kívánja {0} beállításait alapértelmezettre visszaállítani?";
                    break;
                case "it":
                    _strStartupApps = "Applicazioni di avvio";
                    _strCheckContent = "Ripristinare {0} alle impostazioni predefinite?";
                    break;
                case "ja":
                    _strStartupApps = "スタートアップアプリケーション";
                    _strCheckContent = "{0} を初期値に戻しますか?";
                    break;
                case "ko":
                    _strStartupApps = "시작 응용 프로그램";
                    _strCheckContent = "{0}을(를) 기본 설정으로 재설정하시겠습니까?";
                    break;
                case "lt":
                    _strStartupApps = "Paleisties programos";
                    _strCheckContent = "Ar norite grąžinti {0} numatytąsias nuostatas?";
                    break;
                case "lv":
                    _strStartupApps = "Startēšanas lietojumprogrammas";
                    _strCheckContent = "Vai vēlaties atiestatīt {0} uz noklusējuma iestatījumu (-iem)?";
                    break;
                case "nl":
                    _strStartupApps = "Toepassingen starten";
                    _strCheckContent = "Wilt u {0} terugzetten naar standaardinstelling(en)?";
                    break;
                // GetLanguage maps the Norwegian cultures NO, NB-NO and NN-NO to "no", so this one
                // case covers all of them.
                case "no":
                    _strStartupApps = "Oppstartsapplikasjoner";
                    _strCheckContent = "Vil du tilbakestille {0} til standardinnstillinger?";
                    break;
                case "pl":
                    _strStartupApps = "Aplikacje autostartu";
                    _strCheckContent = "Czy chcesz zresetować {0} do ustawień domyślnych?";
                    break;
                case "pt":
                    _strStartupApps = "Aplicações de arranque";
                    _strCheckContent = "Deseja repor {0} para as predefinições?";
                    break;
                // Reached only through GetLanguage's special case for a PT-BR UI culture; other
                // Portuguese cultures reduce to their parent "pt" and take the wording above.
                case "pt-br":
                    _strStartupApps = "Aplicativos de inicialização";
                    _strCheckContent = "Deseja restabelecer {0} para as configurações padrão?";
                    break;
                case "ro":
                    _strStartupApps = "Aplicaţii la pornire";
                    _strCheckContent = "Doriţi să resetaţi {0} la setările implicite?";
                    break;
                case "ru":
                    _strStartupApps = "Запуск приложений";
                    _strCheckContent = "Сбросить {0} и восстановить настройки по умолчанию?";
                    break;
                case "sk":
                    _strStartupApps = "Aplikácie pri spustení";
                    _strCheckContent = "Chcete obnoviť {0} na predvolené nastavenia?";
                    break;
                case "sl":
                    _strStartupApps = "Zagonski programi";
                    _strCheckContent = "Ali želite {0} ponastaviti v privzete nastavitve?";
                    break;
                case "sv":
                    _strStartupApps = "Starta upp program";
                    _strCheckContent = "Vill du återställa {0} till standardinställning(ar)?";
                    break;
                case "th":
                    _strStartupApps = "แอพพลิเคชันเริ่มต้นใช้งาน";
                    _strCheckContent = "คุณต้องการรีเซ็ต {0} กลับเป็นการตั้งค่าตามค่าเริ่มต้นหรือไม่?";
                    break;
                case "tr":
                    _strStartupApps = "Açılış uygulamaları";
                    _strCheckContent = "{0} öğesini varsayılan ayarlarını sıfırlamak istiyor musunuz?";
                    break;
                case "zh-chs":
                    _strStartupApps = "启动应用程序";
                    _strCheckContent = "是否将 {0} 重置为默认设置？";
                    break;
                case "zh-cht":
                    _strStartupApps = "啟動應用程式";
                    _strCheckContent = "您是否要重設 {0} 至預設設定？";
                    break;
                default:
                    _strStartupApps = "Startup applications";
                    _strCheckContent = "Do you want to reset {0} to the default setting(s)?";
                    break;
            }

        }
        #endregion

        #region Language Folder Process
        /// <summary>
        /// Returns a culture code for InitialMUIString. Usually this is the parent of the current
        /// UI culture, for example "fr-CA" gives "fr", with two special cases kept apart from that
        /// rule.
        /// </summary>
        private string GetLanguage()
        {
            // This value is returned unchanged if reading the culture throws, because the catch
            // below does nothing.
            string language = "en";

            try
            {
                // Upper-cased so the comparisons below match however the culture name is cased.
                string strLang = System.Globalization.CultureInfo.CurrentUICulture.ToString().ToUpper();
                // Checked before the parent rule because the parent of pt-BR is "pt", which would
                // select the Portugal wording.
                if (strLang.Equals("PT-BR"))
                {
                    language = "pt-BR";
                }
                else if (strLang.Equals("NO") || strLang.Equals("NB-NO") || strLang.Equals("NN-NO"))
                {
                    language = "no";
                }
                else
                {
                    // For a specific culture such as "de-DE" the parent is the neutral culture
                    // "de", which is the form the switch labels use.
                    language = System.Globalization.CultureInfo.CurrentUICulture.Parent.Name;
                }
            }
            catch
            {
            }

            return language;
        }
        #endregion
    }
}
