/*
 * Holds a table of localized strings and looks entries up by key. The first lookup builds one
 * shared instance. Its constructor passes the built-in table and a file name to LoadAndSave. When
 * that returns an array, the array becomes the primary table and the built-in one is kept as a
 * fallback. Lookups search the primary table, then the fallback, and finally return an entry that
 * echoes the requested text.
 */
using UnityEngine;
using System.Xml.Serialization;


[System.Serializable]
public class RecordLocalization : XMLStoreClass
{
	/// <summary>
	/// Fallback table. It stays null when LoadAndSave returns null; in that case strs is still the
	/// built-in table and only it is searched.
	/// </summary>
	private StringLocalized[] strsHardcoded = null;

	public RecordLocalization() {
		// Field initializers run before the constructor body, so strs already holds the built-in
		// entries here even though it is declared below.
		StringLocalized[] arr = (StringLocalized[])LoadAndSave( strs, FileName() );
		if (arr!=null) {
			strsHardcoded = strs;
			strs = arr;
		}
	}

	/// <summary>
	/// Lookup returns the first match. With two 'sec' entries, the key 'sec' yields the first one
	/// (en 'sec'), while 'seconds' reaches the second through its en value; the two 'missed'
	/// entries work the same way. Entries without en can only be found by key.
	/// </summary>
	private StringLocalized[] strs = new StringLocalized[]{
		new StringLocalized(){key="time", en="time", ru="время"},
		new StringLocalized(){key="mistakes", en="mistakes", ru="ошибки"},
		new StringLocalized(){key="missed", en="missed", ru="пропущено"},
		new StringLocalized(){key="injuries", en="injuries", ru="ушибы"},
		new StringLocalized(){key="overtake", en="overtake", ru="отрыв"},
		new StringLocalized(){key="water", en="water", ru="вода"},
		new StringLocalized(){key="min", en="min", ru="мин"},
		new StringLocalized(){key="sec", en="sec", ru="сек"},
		new StringLocalized(){key="no", en="no", ru="нет"},
		new StringLocalized(){key="push-level", en="---", ru="Скорее возвращайся! Крошу и Ёжик ждут тебя, чтобы продолжить свои приключения!"},
		new StringLocalized(){key="push-day3-title", en="---", ru="Тебя давно не было!"},
		new StringLocalized(){key="push-day3-message", en="---", ru="Скорее заходи в игру! Крошу и Ёжику не терпится продолжить свои приключения!"},
		new StringLocalized(){key="push-day7-title", en="---", ru="Куда ты пропал?"},
		new StringLocalized(){key="push-day7-message", en="---", ru="Крош и Ёжик совсем соскучились без тебя! Скорее заходи и посмотри, что приключилось с друзями!"},
		new StringLocalized(){key="push-day14-title", en="---", ru="Тебя очень давно не было!"},
		new StringLocalized(){key="push-day14-message", en="---", ru="Крош и Ёжик совсем заскучали... Их ждут удивительные приключения, но без тебя они не могут никуда отправиться!"},
		
		new StringLocalized(){key="parent-control", en="PARENTAL CONTROL", ru="РОДИТЕЛЬСКИЙ КОНТРОЛЬ"}, 
		new StringLocalized(){key="ads-agree", en="I AGREE TO CONTINUE GAME WITH ADS", ru="Я СОГЛАСЕН ПРОДОЛЖИТЬ ИГРУ С РЕКЛАМОЙ\nИ НЕОГРАНИЧЕННЫМ ДОСТУПОМ В ИНТЕРНЕТ"}, 
		new StringLocalized(){key="other-games", en="ABOUT OTHER GAMES", ru="УЗНАТЬ ПРО ДРУГИЕ ИГРЫ"},

		new StringLocalized(){key="no-energy", en="NOT ENOUGHT\nENERGY!", ru="НЕ ХВАТАЕТ\nЭНЕРГИИ!"},
		new StringLocalized(){key="no-time", en="TIME\nIS OVER!", ru="ВРЕМЯ\nЗАКОНЧИЛОСЬ!"},
		new StringLocalized(){key="no-steps", en="STEPS\nIS OVER!", ru="ХОДЫ\nКОНЧИЛИСЬ!"},
		new StringLocalized(){key="buy-level", en="OPEN LEVEL\nFOR COINS", ru="ОТКРЫТЬ УРОВЕНЬ\nЗА МОНЕТЫ"},
		new StringLocalized(){key="no-money", en="Not enought money!", ru="Не хватает денег!"},
		new StringLocalized(){key="buy", en="buy", ru="купи"},
		new StringLocalized(){key="sec", en="seconds", ru="секунд"},
		new StringLocalized(){key="steps", en="steps", ru="ходов"},
		new StringLocalized(){key="at", en="at", ru="через"},
		new StringLocalized(){key="nomoney", en="NOT ENOUGHT\nMONEY?", ru="НЕ ХВАТАЕТ\nДЕНЕГ?"},
		new StringLocalized(){key="buymoney", en="BUY COINS", ru="КУПИТЬ МОНЕТЫ"},
		new StringLocalized(){key="congratulation", en="CONGRATULATION!", ru="ПОЗДРАВЛЯЕМ!"},
		new StringLocalized(){key="loading", en="LOADING...", ru="ЗАГРУЗКА..."},
		new StringLocalized(){key="score", en="score", ru="баллы"},
		new StringLocalized(){key="info-additional", en="You can buy\nadditional:", ru="Вы можете купить\nдополнительно:"},
		new StringLocalized(){key="info-openlevel", en="Cost for\nunlock level:", ru="Стоимость\nразблокирования:"},
		new StringLocalized(){key="missed", en="You missed", ru="Вам не хватает"},
		new StringLocalized(){key="coins", en="coins", ru="монет"},
		new StringLocalized(){
			key="task-default", 
			en="You have to find all letters and pick up the spell in\n % ", 
			ru="Необходимо найти все буквы,\nа затем в течение\n % \nподобрать заклинание."
		},
		
		new StringLocalized(){key="scene3-stone-notready", ru="Чтобы поддеть камень нужна крепкая палка!"},
		new StringLocalized(){key="scene3-paddle-notready", ru="Нужен подходящий предмет, чтобы раскопать родник"},
		new StringLocalized(){key="scene3-lake-notready", ru="Нужен какой-то предмет, в который можно будет набрать воды"},
	};

	/// <summary>
	/// Shared instance, created lazily by getStringLoc.
	/// </summary>
	private static RecordLocalization record = null;
	
	private string FileName() {
		return "0-localizations.xml";
	}

	public static StringLocalized getStringLoc(string strKey) {
		if (record==null) record = new RecordLocalization();
		
		if (record.strs!=null) {
			foreach (StringLocalized it in record.strs) {
				// Either the key or the English text matches, so a caller may pass 'LOADING...' as
				// well as 'loading'.
				if (it.key==strKey || it.en==strKey) return it;
			}
		}
		if (record.strsHardcoded!=null) {
			foreach (StringLocalized it in record.strsHardcoded) {
				if (it.key==strKey || it.en==strKey) return it;
			}
		}
		// An unknown string comes back with key, en and ru all set to the request, so 'foo' shows
		// as 'foo' in every language. Nothing is added to either table.
		return new StringLocalized(){key=strKey, en=strKey, ru=strKey};
	}
}
