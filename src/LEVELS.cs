/*
 * Keeps a static catalogue of level records in four sets, a main story sequence plus tetris,
 * puzzle and memory sets, and answers lookups by id, visual name, position and neighbour. Lookups
 * that take no set search levels_set in the order main, tetris, puzzle, memory and return the
 * first match. CutLevels replaces the main set with a same-length copy holding only a leading run
 * of entries, and RestoreLevels puts the full array back. Both write to the levels field and to
 * slot 0 of levels_set, which every lookup reads. Availability and free-level checks combine set
 * positions with star counts, the account version and free-level counts from ACCOUNT.
 */
using System.Collections.Generic;

public class LEVELS
{

	/// <summary>
	/// Holds the full main array once a cut has happened and stays null until the first CutLevels
	/// call that actually cuts. Every cut copies from this buffer rather than from levels, so a
	/// later cut with a larger n brings entries back, and RestoreLevels uses it to undo any cut. It
	/// is never set back to null, so the full array stays reachable after a restore.
	/// </summary>
	private static RecordLevel[]			levelsBuff					= null;

	/// <summary>
	/// Main story sequence of 24 records. Array order is play order, because GetNextLevel,
	/// GetPreviousLevel and GetLastLevelIndex work by position. CutLevels and RestoreLevels
	/// reassign this field, so a reference taken before either call can point at an array the
	/// lookups no longer use.
	/// </summary>
	private static RecordLevel[] levels = new RecordLevel[] {

		new RecordLevel{
			// In every record shown, id and visual hold the same string, but GetLevel compares id
			// and GetLevelByVisual compares visual, so changing one without the other splits the
			// two lookups. An id resolves to its own record only if no earlier set holds the same
			// id, because the set-free lookups stop at the first match. Where timeGold, timeSilver
			// and timeCooper are set, they rise in that order in every record here, for example
			// 10, 30, 60 in this entry.
			id = "scene-0A",
			visual = "scene-0A",
			pic = "pic-0A",
			txt_title = new StringLocalized{ru = "НАЧАЛО", en = ""},
			txt_intro = new StringLocalized{ru = "Фрагменты картинки перепутались! Скорее расставь их по местам, чтобы узнать, с чего начались очередные приключения Кроша и Ёжика..."},
			txt_finish = new StringLocalized{ru = "Оказывается Крош и Лосяш спорят о том, как устроена Земля. Лосяш уверен, что она круглая, а Крош считает, что Земля плоская и стоит на трёх китах и черепахе. Кто же прав?"},
			txt_fail = new StringLocalized{ru = "Ты так долго собираешь картинку, что герои устанут ждать и разойдутся по своим делам..."},
			audio_intro = "scene0a-text-intro",
			audio_finish = "scene0a-text-finish",
			audio_fail = "scene0a-text-fail",
			timeGold = 10,
			timeSilver = 30,
			timeCooper = 60,
			video = "video-0.mp4"
		},

		new RecordLevel{
			id = "scene-1",
			visual = "scene-1",
			pic = "pic-1",
			txt_title = new StringLocalized{ru = "ПУТЕШЕСТВИЕ"},
			txt_intro = new StringLocalized{ru = "Чтобы доказать свои правоту Крош и Ёжик отправились искать край земли. Управляя лодкой помоги друзьям выбраться в открытое море, чтобы отправиться в путешествие!"},
			txt_finish = new StringLocalized{ru = "Ты помог друзьям миновать все препятствия и выйти в море! Смогут ли они найти край земли или всё-таки Лосяш был прав?"},
			txt_fail = new StringLocalized{ru = "Лодка так часто налетает на препятствия, что может повредиться и не выдержать путешествия в открытом море! Надо быть аккуратнее!"},
			audio_intro = "scene1-text-intro",
			audio_finish = "scene1-text-finish",
			audio_fail = "scene1-text-fail",
			video = "video-1.mp4"
		},

		new RecordLevel{
			id = "scene-1A",
			visual = "scene-1A",
			pic = "pic-1A",
			txt_title = new StringLocalized{ru = "КУДА МЫ ПОПАЛИ?", en = ""},
			txt_intro = new StringLocalized{ru = "Фрагменты картинки рассыпались! И чтобы узнать, где оказались Крош и Ёжик, ты должен вернуть фрагменты на свои места с помощью кнопок 'вверх' и 'вниз'"},
			txt_finish = new StringLocalized{ru = "Наконец картинка собрана! Но что же это? Неужели друзья действительно нашли край Земли?"},
			txt_fail = new StringLocalized{ru = "Ты так долго возишься с фрагментами, что можешь упустить момент и не узнать, что же произошло с друзьями!"},
			audio_intro = "scene1a-text-intro",
			audio_finish = "scene1a-text-finish",
			audio_fail = "scene1a-text-fail",
			timeGold = 45,
			timeSilver = 60,
			timeCooper = 120,
			video = "video-2.mp4"
		},

		new RecordLevel{
			id = "scene-2",
			visual = "scene-2",
			pic = "pic-2",
			txt_title = new StringLocalized{ru = "НА ПОМОЩЬ!", en = ""},
			txt_intro = new StringLocalized{ru = "Найди правильный порядок, в котором надо использовать предметы, чтобы помочь друзьям выбраться с края Земли!"},
			txt_finish = new StringLocalized{ru = "Ты проявил находчивость и смекалку и помог друзьям вырваться с края Земли и отправиться дальше!"},
			txt_fail = new StringLocalized{ru = "Ты делаешь слишком много ошибок! Так Крош и Ёжик не смогут покинуть край Земли! Подумай внимательно и помоги друзьям!"},
			audio_intro = "scene2-text-intro",
			audio_finish = "scene2-text-finish",
			audio_fail = "scene2-text-fail"
		},

		new RecordLevel{
			id = "scene-2A",
			visual = "scene-2A",
			pic = "pic-2A",
			txt_title = new StringLocalized{ru = "ЧТО ЖЕ ДАЛЬШЕ?"},
			txt_intro = new StringLocalized{ru = "Фрагменты картинки опять рассыпались... Расставь их по местам, чтобы узнать, что произошло дальше с Крошем и Ёжиком?"},
			txt_finish = new StringLocalized{ru = "После посещения края Земли друзья вооружились путеводителем и решили продолжить путешествие и отправиться на тропический остров!"},
			txt_fail = new StringLocalized{ru = "Ты так долго собираешь картинку, что друзья могут не дождаться и уплыть! Постарайся действовать быстрее!"},
			audio_intro = "scene2a-text-intro",
			audio_finish = "scene2a-text-finish",
			audio_fail = "scene2a-text-fail",
			timeGold = 35,
			timeSilver = 60,
			timeCooper = 90,
			video = "video-3.mp4"
		},

		new RecordLevel{
			id = "scene-3",
			visual = "scene-3",
			pic = "pic-3",
			txt_title = new StringLocalized{ru = "ИЗУЧАЕМ ОСТРОВ!"},
			txt_intro = new StringLocalized{ru = "Итак, друзья добрались до тропического острова! С помощью стрелок помоги Ёжику отыскать на карте достопримечательности, которые перечисляет Крош!"},
			txt_finish = new StringLocalized{ru = "Ты помог друзьям отыскать все достопримечательности острова! Теперь надо как-то до них добраться..."},
			txt_fail = new StringLocalized{ru = "Ты так долго водишь Ёжика по карте, что может наступить ночь и уже будет ничего не найти!"},
			audio_intro = "scene3-text-intro",
			audio_finish = "scene3-text-finish",
			audio_fail = "scene3-text-fail",
			timeGold = 60,
			timeSilver = 90,
			timeCooper = 120,
			video = "video-4.mp4"
		},

		new RecordLevel{
			id = "scene-3A",
			visual = "scene-3A",
			pic = "pic-3A",
			txt_title = new StringLocalized{ru = "ПЛЯЖ"},
			txt_intro = new StringLocalized{ru = "Открой картинку и узнай, куда же в первую очередь отправились на острове Крош и Ёжик?"},
			txt_finish = new StringLocalized{ru = "Лазурное море, золотой песок... Разумеется друзья сразу же отправились загорать и купаться на пляж!"},
			txt_fail = new StringLocalized{ru = "Ты слишком часто ошибаешься! Если хочешь узнать, что произошло с друзьями дальше, то будь внимательнее!"},
			audio_intro = "scene3a-text-intro",
			audio_finish = "scene3a-text-finish",
			audio_fail = "scene3a-text-fail",
			video = "video-5.mp4"
		},

		new RecordLevel{
			id = "scene-4",
			visual = "scene-4",
			pic = "pic-4",
			txt_title = new StringLocalized{ru = "БОЛЬШОЙ ЗАПЛЫВ", en = ""},
			txt_intro = new StringLocalized{ru = "Чтобы освежиться после загара, Крош отправился купаться. Нажимая на стрелки помоги ему огибать препятствия и ловить пузырьки воздуха, чтобы насладиться плаваньем!"},
			txt_finish = new StringLocalized{ru = "Ты помог Крошу сделать большой заплыв в море и отлично освежиться после жаркого тропического солнца!"},
			txt_fail = new StringLocalized{ru = "Крошу не хватило воздуха и он вынырнул на поверхность раньше времени... Что же, придётся начинать заплыв заново..."},
			audio_intro = "scene4-text-intro",
			audio_finish = "scene4-text-finish",
			audio_fail = "scene4-text-fail",
			video = "video-6.mp4"
		},

		new RecordLevel{
			id = "scene-4A",
			visual = "scene-4A",
			pic = "pic-4A",
			txt_title = new StringLocalized{ru = "СОБЕРИ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Скорее собери картинку, чтобы узнать, куда отправились друзья после встречи с медузами?"},
			txt_finish = new StringLocalized{ru = "На пляже стало совсем жарко и друзья собрались вернуться в тень под пальмы. Но песок оказался таким горячим, что сделать это не так то просто!"},
			txt_fail = new StringLocalized{ru = "Пока ты разбираешься с картинкой Крош и Ёжик могут куда-нибуль уйти! Соберись и действуй быстрее!"},
			audio_intro = "scene4a-text-intro",
			audio_finish = "scene4a-text-finish",
			audio_fail = "scene4a-text-fail",
			timeGold = 35,
			timeSilver = 60,
			timeCooper = 90,
		},

		new RecordLevel{
			id = "scene-5",
			visual = "scene-5",
			pic = "pic-5",
			txt_title = new StringLocalized{ru = "ГОРЯЧИЙ ПЕСОК"},
			txt_intro = new StringLocalized{ru = "Помоги Крошу добежать от пляжа до тени внутри острова. Для этого нажимай на ближайшее дерево или камень с тенью, куда можно добежать, не обжигая лапки."},
			txt_finish = new StringLocalized{ru = "Это было не просто, но ты это сделал! Крош благополучно добрался до благоуханной тени тропических деревьев и теперь ему не страшна жара!"},
			txt_fail = new StringLocalized{ru = "Крош так часто обжигает лапки, что он вернулся к морю, чтобы остудиться. И теперь придётся начинать всё заново..."},
			audio_intro = "scene5-text-intro",
			audio_finish = "scene5-text-finish",
			audio_fail = "scene5-text-fail"
		},

		new RecordLevel{
			id = "scene-5A",
			visual = "scene-5A",
			pic = "pic-5A",
			txt_title = new StringLocalized{ru = "В ТЕНИ ДЕРЕВЬЕВ"},
			txt_intro = new StringLocalized{ru = "Открой картинку, чтобы узнать, чем ещё могли заняться Крош и Ёжик на острове?"},
			txt_finish = new StringLocalized{ru = "Картинка открыта и на ней видно, что друзья решили углубиться внутрь острова. Но что они хотят там найти?"},
			txt_fail = new StringLocalized{ru = "Ты так часто ошибаешься, что друзья могут уйти без тебя! Постарайся быть внимательным!"},
			audio_intro = "scene5a-text-intro",
			audio_finish = "scene5a-text-finish",
			audio_fail = "scene5a-text-fail"
		},

		new RecordLevel{
			id = "scene-6",
			visual = "scene-6",
			pic = "pic-6",
			txt_title = new StringLocalized{ru = "ПУТЬ К РОДНИКУ"},
			txt_intro = new StringLocalized{ru = "Друзья отправились на поиски воды. Нажимая на кусты и листья, которые преграждают путь, помоги Крошу расчищать дорогу!"},
			txt_finish = new StringLocalized{ru = "Ты помог друзьям расчистить дорогу и пробраться к тому месту, где должен быть родник. Но что же они там увидели?"},
			txt_fail = new StringLocalized{ru = "Друзья так часто натыкаются на препятствия, что не смогут добраться до родника до наступления ночи! Тебе надо быть внимательнее!"},
			audio_intro = "scene6-text-intro",
			audio_finish = "scene6-text-finish",
			audio_fail = "scene6-text-fail",
			video = "video-7.mp4"
		},

		new RecordLevel{
			id = "scene-6A",
			visual = "scene-6A",
			pic = "pic-6A",
			txt_title = new StringLocalized{ru = "КУДА МЫ ПОПАЛИ?"},
			txt_intro = new StringLocalized{ru = "Картинка опять рассыпалась... Собери её скорее, чтобы узнать, куда попали друзья, пробравшись через тропические заросли?"},
			txt_finish = new StringLocalized{ru = "Картинка собрана! И похоже, что у Кроша и Ёжика проблемы - родник пересох..."},
			txt_fail = new StringLocalized{ru = "Ты слишком долго собираешь картинку, а друзья очень устали от жары и скорее хотят добраться до родника! "},
			audio_intro = "scene6a-text-intro",
			audio_finish = "scene6a-text-finish",
			audio_fail = "scene6a-text-fail",
			timeGold = 45,
			timeSilver = 60,
			timeCooper = 120,
		},

		new RecordLevel{
			id = "scene-7",
			visual = "scene-7",
			pic = "pic-7",
			txt_title = new StringLocalized{ru = "РОДНИК"},
			txt_intro = new StringLocalized{ru = "Нажимая на предметы на картинке помоги Крошу и Ёжику найти нужные инструменты и с их помощью раскопать родник и напиться воды"},
			txt_finish = new StringLocalized{ru = "Ты помог Крошу и Ёжику откопать родник и напиться чистой воды! Жизнь налаживается!"},
			txt_fail = new StringLocalized{ru = "Ты слишком долго возишься с поиском воды! Друзья измучены жаждой и не готовы ждать так долго! Поторопись!"},
			audio_intro = "scene7-text-intro",
			audio_finish = "scene7-text-finish",
			audio_fail = "scene7-text-fail",
			timeGold = 45,
			timeSilver = 60,
			timeCooper = 120
		},

		new RecordLevel{
			id = "scene-7A",
			visual = "scene-7A",
			pic = "pic-7A",
			txt_title = new StringLocalized{ru = "ФРУКТЫ"},
			txt_intro = new StringLocalized{ru = "Открой картинку, чтобы узнать, какие ещё достопримечательности острова решили изучить Крош и Ёжик?"},
			txt_finish = new StringLocalized{ru = "Ну разумеется! Друзья отправились пробовать тропические фрукты! Неужели такое можно пропустить?"},
			txt_fail = new StringLocalized{ru = "Ты так часто ошибаешься, что можешь не узнать, куда ещё направились Крош и Ёжик..."},
			audio_intro = "scene7a-text-intro",
			audio_finish = "scene7a-text-finish",
			audio_fail = "scene7a-text-fail",
			video = "video-8.mp4"
		},

		new RecordLevel{
			id = "scene-8",
			visual = "scene-8",
			pic = "pic-8",
			txt_title = new StringLocalized{ru = "СЪЕДОБНОЕ И НЕТ"},
			txt_intro = new StringLocalized{ru = "Как много тут всего красивого и аппетитного! Помоги друзьям разобраться, что же из этого разнообразия съедобное, а что нет?"},
			txt_finish = new StringLocalized{ru = "Ты помог друзьям утолить голод и попробовать всевозможные тропические фрукты без вреда для здоровья! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так часто предлагаешь друзьям съесть что-то несъедобное, что это может плохо кончиться для их отдыха... Будь внимательнее!"},
			audio_intro = "scene8-text-intro",
			audio_finish = "scene8-text-finish",
			audio_fail = "scene8-text-fail"
		},

		new RecordLevel{
			id = "scene-8A",
			visual = "scene-8A",
			pic = "pic-8A",
			txt_title = new StringLocalized{ru = "ВЕЧЕРОМ"},
			txt_intro = new StringLocalized{ru = "Скорее расставь фрагменты картинки по местам, чтобы увидеть, чем занялись Крош и Ёжик когда наступил тропический вечер?"},
			txt_finish = new StringLocalized{ru = "Солнце село за горизонт, наступил вечер и друзья выбрались на берег, чтобы полюбоваться звёздами! Красота!"},
			txt_fail = new StringLocalized{ru = "Ну нельзя же так долго собирать фрагменты! Скоро друзья пойдут спать и ты ничего про них не узнаешь!"},
			audio_intro = "scene8a-text-intro",
			audio_finish = "scene8a-text-finish",
			audio_fail = "scene8a-text-fail",
			timeGold = 45,
			timeSilver = 60,
			timeCooper = 90,
		},

		new RecordLevel{
			id = "scene-9",
			visual = "scene-9",
			pic = "pic-9",
			txt_title = new StringLocalized{ru = "СОБЕРИ ХВОРОСТ"},
			txt_intro = new StringLocalized{ru = "Вечером сильно похолодало и друзья решили развести огонь. Нажимая на ветки, разбросанные по берегу, помоги Крошу и Ёжику найти и собрать хворост для костра"},
			txt_finish = new StringLocalized{ru = "Весь хворост собран и теперь можно развести костёр, чтобы немного погреться перед сном!"},
			txt_fail = new StringLocalized{ru = "Если друзья будут так долго собирать хворост, то не управятся до самого утра и замёрзнут! И что это будет за отдых?"},
			audio_intro = "scene9-text-intro",
			audio_finish = "scene9-text-finish",
			audio_fail = "scene9-text-fail",
			timeGold = 30,
			timeSilver = 45,
			timeCooper = 120,
			video = "video-9.mp4"
		},

		new RecordLevel{
			id = "scene-9A",
			visual = "scene-9A",
			pic = "pic-9A",
			txt_title = new StringLocalized{ru = "НОЧНОЙ ГОСТЬ"},
			txt_intro = new StringLocalized{ru = "Открой картинку, чтобы узнать, кто наведался ночью в гости к Смешарикам и что из этого получилось?"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Оказывается ночью, когда Крош и Ёжик легли спать, к ним в шалаш забрался краб! Вот так сюрприз!"},
			txt_fail = new StringLocalized{ru = "Ты слишком часто ошибаешься! Если так пойдёт дальше, то ты так ничего и не узнаешь про ночных визитёров Кроша и Ёжика!"},
			audio_intro = "scene9a-text-intro",
			audio_finish = "scene9a-text-finish",
			audio_fail = "scene9a-text-fail",
			video = "video-10.mp4"
		},

		new RecordLevel{
			id = "scene-10",
			visual = "scene-10",
			pic = "pic-10",
			txt_title = new StringLocalized{ru = "НАУТЁК!"},
			txt_intro = new StringLocalized{ru = "Увидев краба друзья так испугались, что бросились бежать! Нажимая на кнопки помоги им перепрыгивать препятствия и добраться до безопасного места, где можно было бы спрятаться!"},
			txt_finish = new StringLocalized{ru = "С твоей помощью друзья сумели убежать от полчища крабов, которые ночью выбрались на пляж!"},
			txt_fail = new StringLocalized{ru = "Друзья слишком часто натыкаются на крабов и препятствия! Так они не смогут далеко убежать!"},
			audio_intro = "scene10-text-intro",
			audio_finish = "scene10-text-finish",
			audio_fail = "scene10-text-fail"
		},

		new RecordLevel{
			id = "scene-10A",
			visual = "scene-10A",
			pic = "pic-10A",
			txt_title = new StringLocalized{ru = "СПРЯТАЛИСЬ!"},
			txt_intro = new StringLocalized{ru = "А теперь собери картинку и узнай, где же Крош и Ёжик укрыться от крабов? Где нашлось безопасное место?"},
			txt_finish = new StringLocalized{ru = "Ну надо же! Друзья нашли себе укрытие в ночном море! Но так ли оно безопасно, как кажется?"},
			txt_fail = new StringLocalized{ru = "Ты так долго собираешь картинку, что можешь пропустить всё самое интересное! Действуй быстрее!"},
			audio_intro = "scene10a-text-intro",
			audio_finish = "scene10a-text-finish",
			audio_fail = "scene10a-text-fail",
			timeGold = 55,
			timeSilver = 75,
			timeCooper = 120
		},

		new RecordLevel{
			id = "scene-11",
			visual = "scene-11",
			pic = "pic-11",
			txt_title = new StringLocalized{ru = "МЕДУЗЫ!"},
			txt_intro = new StringLocalized{ru = "Но не тут то было! На Кроша и Ёжика в море тут же набросились медузы! Нажимая на них пальцем, не дай медузам приблизиться к друзьям!"},
			txt_finish = new StringLocalized{ru = "Ты разогнал всех медуз вокруг Кроша и Ёжика! Но друзья поняли, что море не лучшее место для ночлега... Куда же им теперь податься?"},
			txt_fail = new StringLocalized{ru = "Ты подпускаешь к друзьям слишком много медуз! В таких условиях они не смогут спокойно переночевать в море!"},
			audio_intro = "scene11-text-intro",
			audio_finish = "scene11-text-finish",
			audio_fail = "scene11-text-fail",
			video = "video-11.mp4"
		},

		new RecordLevel{
			id = "scene-11A",
			visual = "scene-11A",
			pic = "pic-11A",
			txt_title = new StringLocalized{ru = "СПРЯТАЛИСЬ?"},
			txt_intro = new StringLocalized{ru = "Интересно, удалось ли друзьям отыскать безопасное и спокойное место для ночлега? Чтобы узнать это тебе надо собрать картинку!"},
			txt_finish = new StringLocalized{ru = "Вот это да! Самым безопасным местом на острове ночью оказалось дерево! Ну может хоть тут друзьям удастся выспаться?"},
			txt_fail = new StringLocalized{ru = "Ты слишком долго собираешь картинку. Так можно провозиться до самого утра и так и не узнать, где спрятались Крош и Ёжик!"},
			audio_intro = "scene11a-text-intro",
			audio_finish = "scene11a-text-finish",
			audio_fail = "scene11a-text-fail",
			timeGold = 30,
			timeSilver = 45,
			timeCooper = 120,
			video = "video-12.mp4"
		},

		new RecordLevel{
			id = "scene-12",
			visual = "scene-12",
			pic = "pic-12",
			txt_title = new StringLocalized{ru = "ДОМА!"},
			txt_intro = new StringLocalized{ru = "После своих приключений Крош и Ёжик вернулись домой к своим друзьям! А чтобы начать дружеское чаепитие, тебе надо правильно разложить оставшиеся предметы по тарелкам."},
			txt_finish = new StringLocalized{ru = "К чаепитию всё готово! И теперь Крош и Ёжик во всех красках расскажут друзьям о своих необычайных приключениях!"},
			txt_fail = new StringLocalized{ru = "Ты так часто ошибаешься, что можешь испортить всё чаепитие! Будь внимательней!"},
			audio_intro = "scene12-text-intro",
			audio_finish = "scene12-text-finish",
			audio_fail = "scene12-text-fail",
			video = "video-13.mp4"
		}

	};

	/// <summary>
	/// Puzzle set, slot 2 of levels_set. Its records share intro, finish and fail texts and audio
	/// names and differ only in id, visual, pic and the three time thresholds. These widen from 5,
	/// 15, 60 in the first entry to 60, 90, 150 in the last. CutLevels never touches this set, so
	/// its length stays five.
	/// </summary>
	private static RecordLevel[]			levels_puzzle				= new RecordLevel[] {

		new RecordLevel{
			// The set-specific prefix keeps puzzle ids apart from main ids in the set-free
			// lookups. GetLevelIndex still gives this entry 0, the same position as the first main
			// entry.
			id = "scene-puzzle-1",
			visual = "scene-puzzle-1",
			pic = "puzzle-1",
			txt_title = new StringLocalized{ru = "СОБЕРИ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Фрагменты картинки перемешаны. Расставь их по местам, чтобы узнать, что изображено на картинке?"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-puzzle-intro",
			audio_finish = "scene-puzzle-win",
			audio_fail = "scene-puzzle-fail",
			timeGold = 5,
			timeSilver = 15,
			timeCooper = 60
		},

		new RecordLevel{
			id = "scene-puzzle-2",
			visual = "scene-puzzle-2",
			pic = "puzzle-2",
			txt_title = new StringLocalized{ru = "СОБЕРИ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Фрагменты картинки перемешаны. Расставь их по местам, чтобы узнать, что изображено на картинке?"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-puzzle-intro",
			audio_finish = "scene-puzzle-win",
			audio_fail = "scene-puzzle-fail",
			timeGold = 15,
			timeSilver = 30,
			timeCooper = 120
		},

		new RecordLevel{
			id = "scene-puzzle-3",
			visual = "scene-puzzle-3",
			pic = "puzzle-3",
			txt_title = new StringLocalized{ru = "СОБЕРИ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Фрагменты картинки перемешаны. Расставь их по местам, чтобы узнать, что изображено на картинке?"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-puzzle-intro",
			audio_finish = "scene-puzzle-win",
			audio_fail = "scene-puzzle-fail",
			timeGold = 30,
			timeSilver = 60,
			timeCooper = 120
		},

		new RecordLevel{
			id = "scene-puzzle-4",
			visual = "scene-puzzle-4",
			pic = "puzzle-4",
			txt_title = new StringLocalized{ru = "СОБЕРИ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Фрагменты картинки перемешаны. Расставь их по местам, чтобы узнать, что изображено на картинке?"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-puzzle-intro",
			audio_finish = "scene-puzzle-win",
			audio_fail = "scene-puzzle-fail",
			timeGold = 45,
			timeSilver = 90,
			timeCooper = 150
		},

		new RecordLevel{
			id = "scene-puzzle-5",
			visual = "scene-puzzle-5",
			pic = "puzzle-5",
			txt_title = new StringLocalized{ru = "СОБЕРИ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Фрагменты картинки перемешаны. Расставь их по местам, чтобы узнать, что изображено на картинке?"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-puzzle-intro",
			audio_finish = "scene-puzzle-win",
			audio_fail = "scene-puzzle-fail",
			timeGold = 60,
			timeSilver = 90,
			timeCooper = 150
		}

	};

	/// <summary>
	/// Tetris set, slot 1 of levels_set, also never cut. Its thresholds do not rise steadily from
	/// entry to entry: the first entry has the lowest gold value, 45, but the widest spread, up to
	/// 240.
	/// </summary>
	private static RecordLevel[]			levels_tetris				= new RecordLevel[] {

		new RecordLevel{
			// GetLevelIndex returns positions within a set, so IsFreeLevel("scene-tetris-1") tests
			// position 0 exactly as it would for the first main level.
			id = "scene-tetris-1",
			visual = "scene-tetris-1",
			pic = "tetris-1",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "С помощью стрелок перемещай и поворачивай падающие фигуры так, чтобы они закрыли хотя бы одну горизонтальную линию"},
			txt_finish = new StringLocalized{ru = "Картинка открыта... Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-tetris-intro",
			audio_finish = "scene-tetris-win",
			audio_fail = "scene-tetris-fail",
			timeGold = 45,
			timeSilver = 120,
			timeCooper = 240
		},

		new RecordLevel{
			id = "scene-tetris-2",
			visual = "scene-tetris-2",
			pic = "tetris-2",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "С помощью стрелок перемещай и поворачивай падающие фигуры так, чтобы они закрыли хотя бы одну горизонтальную линию"},
			txt_finish = new StringLocalized{ru = "Картинка открыта... Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-tetris-intro",
			audio_finish = "scene-tetris-win",
			audio_fail = "scene-tetris-fail",
			timeGold = 90,
			timeSilver = 120,
			timeCooper = 180
		},

		new RecordLevel{
			id = "scene-tetris-3",
			visual = "scene-tetris-3",
			pic = "tetris-3",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "С помощью стрелок перемещай и поворачивай падающие фигуры так, чтобы они закрыли хотя бы одну горизонтальную линию"},
			txt_finish = new StringLocalized{ru = "Картинка открыта... Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-tetris-intro",
			audio_finish = "scene-tetris-win",
			audio_fail = "scene-tetris-fail",
			timeGold = 95,
			timeSilver = 120,
			timeCooper = 150
		},

		new RecordLevel{
			id = "scene-tetris-4",
			visual = "scene-tetris-4",
			pic = "tetris-4",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "С помощью стрелок перемещай и поворачивай падающие фигуры так, чтобы они закрыли хотя бы одну горизонтальную линию"},
			txt_finish = new StringLocalized{ru = "Картинка открыта... Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-tetris-intro",
			audio_finish = "scene-tetris-win",
			audio_fail = "scene-tetris-fail",
			timeGold = 105,
			timeSilver = 120,
			timeCooper = 150
		},

		new RecordLevel{
			id = "scene-tetris-5",
			visual = "scene-tetris-5",
			pic = "tetris-5",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "С помощью стрелок перемещай и поворачивай падающие фигуры так, чтобы они закрыли хотя бы одну горизонтальную линию"},
			txt_finish = new StringLocalized{ru = "Картинка открыта... Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго восстанавливал картинку, что наступила ночь и смешарики ушли спать! Придётся начинать всё сначала..."},
			audio_intro = "scene-tetris-intro",
			audio_finish = "scene-tetris-win",
			audio_fail = "scene-tetris-fail",
			timeGold = 90,
			timeSilver = 120,
			timeCooper = 150
		}

	};

	/// <summary>
	/// Memory set, slot 3 of levels_set, never cut. No record here sets timeGold, timeSilver or
	/// timeCooper, so those fields keep whatever default RecordLevel gives them. levels_set is
	/// declared after all four arrays and reads them in its initializer. C# runs static
	/// initializers in textual order, so moving levels_set above any of these arrays would store
	/// null in its slot.
	/// </summary>
	private static RecordLevel[]			levels_memory				= new RecordLevel[] {

		new RecordLevel{
			// All five memory records share texts and audio names and differ only in id, visual
			// and pic.
			id = "scene-memory-1",
			visual = "scene-memory-1",
			pic = "memory-1",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Запоминай и нажимай фрагменты, которые тебе показывают, чтобы открыть картинку и увидеть, что же на ней изображено"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго возишься с фрагментами, что скоро наступит вечер, осень и зима. А под снегом уже будет не разобрать, что же было на картинке..."},
			audio_intro = "scene-memory-intro",
			audio_finish = "scene-memory-win",
			audio_fail = "scene-memory-fail"
		},

		new RecordLevel{
			id = "scene-memory-2",
			visual = "scene-memory-2",
			pic = "memory-2",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Запоминай и нажимай фрагменты, которые тебе показывают, чтобы открыть картинку и увидеть, что же на ней изображено"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго возишься с фрагментами, что скоро наступит вечер, осень и зима. А под снегом уже будет не разобрать, что же было на картинке..."},
			audio_intro = "scene-memory-intro",
			audio_finish = "scene-memory-win",
			audio_fail = "scene-memory-fail"
		},

		new RecordLevel{
			id = "scene-memory-3",
			visual = "scene-memory-3",
			pic = "memory-3",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Запоминай и нажимай фрагменты, которые тебе показывают, чтобы открыть картинку и увидеть, что же на ней изображено"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго возишься с фрагментами, что скоро наступит вечер, осень и зима. А под снегом уже будет не разобрать, что же было на картинке..."},
			audio_intro = "scene-memory-intro",
			audio_finish = "scene-memory-win",
			audio_fail = "scene-memory-fail"
		},

		new RecordLevel{
			id = "scene-memory-4",
			visual = "scene-memory-4",
			pic = "memory-4",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Запоминай и нажимай фрагменты, которые тебе показывают, чтобы открыть картинку и увидеть, что же на ней изображено"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго возишься с фрагментами, что скоро наступит вечер, осень и зима. А под снегом уже будет не разобрать, что же было на картинке..."},
			audio_intro = "scene-memory-intro",
			audio_finish = "scene-memory-win",
			audio_fail = "scene-memory-fail"
		},

		new RecordLevel{
			id = "scene-memory-5",
			visual = "scene-memory-5",
			pic = "memory-5",
			txt_title = new StringLocalized{ru = "ОТКРОЙ КАРТИНКУ"},
			txt_intro = new StringLocalized{ru = "Запоминай и нажимай фрагменты, которые тебе показывают, чтобы открыть картинку и увидеть, что же на ней изображено"},
			txt_finish = new StringLocalized{ru = "Картинка открыта! Молодец!"},
			txt_fail = new StringLocalized{ru = "Ты так долго возишься с фрагментами, что скоро наступит вечер, осень и зима. А под снегом уже будет не разобрать, что же было на картинке..."},
			audio_intro = "scene-memory-intro",
			audio_finish = "scene-memory-win",
			audio_fail = "scene-memory-fail"
		}

	};

	/// <summary>
	/// The order here fixes each set's position, and GetN and GetGameType(int) must map game types
	/// to these same positions: main 0, tetris 1, puzzle 2, memory 3. CutLevels and RestoreLevels
	/// put the main array they assign to levels in slot 0, so every lookup sees the cut.
	/// </summary>
	private static List<RecordLevel[]>		levels_set					= new List<RecordLevel[]>(){ levels, levels_tetris, levels_puzzle, levels_memory };

	/// <summary>
	/// Threshold per set, read by IsGameTypeAvailable at the same position as levels_set: main -1,
	/// tetris 8, puzzle 99, memory 32. A set passes when GetLastLevelIndex(MAIN) is at least its
	/// value. Main's -1 passes for any result, since that method never returns less than -1. A new
	/// set needs an entry here as well, or the index from GetN runs past the end of this list.
	/// </summary>
	private static List<int>				levels_available_index		= new List<int>(){ -1, 8, 99, 32 };

	/// <summary>
	/// Maps a game type to its slot in both levels_set and levels_available_index. MAIN and any
	/// value other than the three named cases fall to 0, so such a type reads the main set.
	/// </summary>
	private static int GetN(GameType gameType) {
		switch(gameType) {

			case GameType.TETRIS:
				return 1;

			case GameType.PUZZLE:
				return 2;

			case GameType.MEMORY:
				return 3;

			default:
				return 0;
			
		}
	}

	/// <summary>
	/// Inverse of GetN for slots 0 to 3. Any other number, negatives included, gives MAIN, the same
	/// as 0.
	/// </summary>
	private static GameType GetGameType(int n) {
		switch(n) {

			case 1:
				return GameType.TETRIS;
			
			case 2:
				return GameType.PUZZLE;
			
			case 3:
				return GameType.MEMORY;
			
			default:
				return GameType.MAIN;
			
		}
	}

	/// <summary>
	/// Full-version accounts get every set, and the version check comes first, so they skip the
	/// star lookups. Otherwise the set's threshold is compared with the position of the first main
	/// level without a star. Example for tetris, threshold 8: it passes once that position is 8 or
	/// later, that is, once every non-null main entry at positions 0 to 7 has at least one star.
	/// </summary>
	public static bool IsGameTypeAvailable(GameType gameType) {
		if(ACCOUNT.GetVersion() == RecordAccount.Version.FULL) {
			return true;
		} else {
			int n = GetN(gameType);
			int count = GetLastLevelIndex(GameType.MAIN);
			// n comes from GetN, so the threshold read here sits at the same position as the set's
			// array in levels_set.
			int index = levels_available_index[n];

			if(count >= index) {
				return true;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// Returns the live array from levels_set, so writes into it change the catalogue for every
	/// caller. After a cut the main array keeps its full length with null slots, so callers
	/// iterating it must skip nulls.
	/// </summary>
	public static RecordLevel[] GetLevels(GameType gameType) {
		return levels_set[GetN(gameType)];
	}

	/// <summary>
	/// Only the upper bound is checked: any n at or past the end gives null. After a cut, any n
	/// from the cut onward also gives null, because those slots are null. A negative n reaches the
	/// array index and throws IndexOutOfRangeException.
	/// </summary>
	public static RecordLevel GetLevel(GameType gameType, int n) {
		RecordLevel[]	levels			= levels_set[GetN(gameType)];

		if(n < levels.Length) {
			return levels[n];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Tries each set in list order and returns the first hit. It returns null when no set holds
	/// the id, and that includes main ids hidden by a cut.
	/// </summary>
	public static RecordLevel GetLevel(string level_id) {
		foreach(RecordLevel[] levels in levels_set) {
			RecordLevel		level		= GetLevel(level_id, levels);

			if(level != null) {
				return level;
			}
		}

		return null;
	}

	/// <summary>
	/// Compares ids with string equality. Null entries, left by a cut, are skipped.
	/// </summary>
	public static RecordLevel GetLevel(string level_id, RecordLevel[] levels) {
		foreach(RecordLevel level in levels) {
			if(level != null && level.id == level_id) {
				return level;
			}
		}

		return null;
	}

	/// <summary>
	/// The neighbour stays inside the set that holds level_id, so the last entry of one set never
	/// leads into the first entry of the next. A null from one set only moves the search to the
	/// next set. An id that is last in its set therefore ends with null overall, like an unknown
	/// id.
	/// </summary>
	public static RecordLevel GetNextLevel(string level_id) {
		foreach(RecordLevel[] levels in levels_set) {
			RecordLevel		level		= GetNextLevel(level_id, levels);

			if(level != null) {
				return level;
			}
		}

		return null;
	}

	public static RecordLevel GetNextLevel(string level_id, RecordLevel[] levels) {
		// The loop stops one short of the end so levels[i+1] stays in range, which means matching
		// the last entry yields null. Example: with five puzzle entries, i runs 0 to 3, so
		// "scene-puzzle-5" at index 4 is never matched.
		for(int i = 0; i < levels.Length-1; i++) {
			if(levels[i] != null && levels[i].id == level_id) {
				// This can be null after a cut. After CutLevels(5), the id at position 4 returns
				// the null slot 5, the same result as an unknown id.
				return levels[i+1];
			}
		}
	
		return null;
	}

	/// <summary>
	/// Uses the same list order and first-match rule as GetNextLevel, with the search written
	/// inline.
	/// </summary>
	public static RecordLevel GetPreviousLevel(string level_id) {
		foreach(RecordLevel[] levels in levels_set) {
			// Starts at position 1 so levels[i-1] stays in range; the first entry of each set has
			// no predecessor and gives null. A cut nulls only a trailing run, so a matched
			// non-null entry always has a non-null predecessor.
			for(int i = 1; i < levels.Length; i++) {
				if(levels[i] != null && levels[i].id == level_id) {
					return levels[i-1];
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns the position inside whichever set holds the id, not a global position, and it does
	/// not say which set. "scene-1" and "scene-puzzle-2" both give 1, so pair this with
	/// GetGameType(string) to know the set. -1 means no set holds the id, which includes main ids
	/// hidden by a cut.
	/// </summary>
	public static int GetLevelIndex(string level_id) {
		foreach(RecordLevel[] levels in levels_set) {
			for(int i = 0; i < levels.Length; i++) {
				if(levels[i] != null && levels[i].id == level_id) {
					return i;
				}
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Same search order and first-match rule as GetLevel(string), but matched on visual. Id and
	/// visual are equal in every record here, yet they are separate fields and are compared
	/// separately.
	/// </summary>
	public static RecordLevel GetLevelByVisual(string visual) {
		foreach(RecordLevel[] levels in levels_set) {
			RecordLevel		level		= GetLevelByVisual(visual, levels);

			if(level != null) {
				return level;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Null slots left by a cut are skipped before visual is read, as in the id lookup.
	/// </summary>
	public static RecordLevel GetLevelByVisual(string visual, RecordLevel[] levels) {
		foreach(RecordLevel level in levels) {
			if(level != null && level.visual == visual) {
				return level;
			}
		}

		return null;
	}

	/// <summary>
	/// Walks slots by index so the matching slot number can be turned back into a type by
	/// GetGameType(int). An id found in no set yields MAIN, the same answer as a main id, so this
	/// result alone cannot tell an unknown id from a main one.
	/// </summary>
	public static GameType GetGameType(string level_id) {
		for(int i = 0; i < levels_set.Count; i++) {
			if(GetLevel(level_id, levels_set[i]) != null) {
				return GetGameType(i);
			}
		}
		
		return GetGameType(0);
	}

	/// <summary>
	/// Returns the position of the first non-null entry whose id has fewer than one star in
	/// ACCOUNT, that is the first unfinished level, not the last index. Null slots left by a cut
	/// are passed over, and when every non-null entry has a star the result is -1. Example: stars
	/// on 0, 1 and 2 but not 3 gives 3. A gap at 1 gives 1 even if later levels have stars.
	/// </summary>
	public static int GetLastLevelIndex(GameType gameType) {
		int		n			= GetN(gameType);
		RecordLevel[]
				levels		= levels_set[n];

		for(int i = 0; i < levels.Length; i++) {
			RecordLevel	level		= levels[i];

			if(level != null && ACCOUNT.GetStars(level.id) < 1) { return i; }
		}

		return -1;
	}

	/// <summary>
	/// Reports array length, which a cut does not change: the main set counts 24 with or without a
	/// cut, null slots included. Live entries have to be found by skipping nulls.
	/// </summary>
	public static int GetLevelsCount(GameType gameType) {
		int		n			= GetN(gameType);

		return levels_set[n].Length;
	}

	/// <summary>
	/// Cuts to the last value in ACCOUNT.FREE_LEVELS_COUNTS. That array must hold at least one
	/// value, since an empty one makes the index -1 and the access throws.
	/// </summary>
	public static void CutLevels() {
		int		n			= ACCOUNT.FREE_LEVELS_COUNTS[ACCOUNT.FREE_LEVELS_COUNTS.Length-1];

		CutLevels(n);
	}

	/// <summary>
	/// Does nothing when n is at least the main array's length, so a cut already in place stays.
	/// Example: after CutLevels(5), a call to CutLevels(30) leaves positions 5 onward null, and
	/// only RestoreLevels brings them back. The length compared is the current array's, which a cut
	/// keeps equal to the full length.
	/// </summary>
	public static void CutLevels(int n) {
		if(n < levels.Length) {
			// Saves the full array on the first cut only. Later cuts find levelsBuff already set
			// and keep the original, instead of capturing an array that is already cut.
			if(levelsBuff == null) {
				levelsBuff 		= levels;
			}

			// Keeps the full length and leaves the slots from n onward null. This is why the
			// lookups and GetLastLevelIndex skip null entries. A negative n leaves every slot null.
			levels				= new RecordLevel[levelsBuff.Length];

			// Copies from the full buffer, not from the current array, so CutLevels(5) followed by
			// CutLevels(10) leaves positions 0 to 9 filled. Example: with 24 entries and n = 5,
			// slots 0 to 4 receive records and 5 to 23 stay null.
			for(int i = 0; i < n; i++) {
				levels[i]		= levelsBuff[i];
			}
			// levels_set holds array references and keeps pointing at the old array until this
			// slot is replaced. Without this line every lookup would still see the previous array.
			levels_set[0]		= levels;
		}
	}

	/// <summary>
	/// Does nothing before the first cut, and it can be called any number of times. levelsBuff
	/// stays set, so later cuts still copy from the full array.
	/// </summary>
	public static void RestoreLevels() {
		if(levelsBuff != null) {
			levels				= levelsBuff;
			// Slot 0 is rewritten for the same reason as in CutLevels: the list still holds the
			// reference it was given last.
			levels_set[0]		= levels;
		}
	}

	/// <summary>
	/// Resolves the id to its position within its own set, so entries of any set are judged by
	/// position alone. An unknown id gives -1, which IsFreeLevel(int) then tests as position -1.
	/// </summary>
	public static bool IsFreeLevel(string id) {
		int		index		= GetLevelIndex(id);

		return IsFreeLevel(index);
	}

	/// <summary>
	/// A position is free when some value in ACCOUNT.FREE_LEVELS_COUNTS is both reached by
	/// ACCOUNT.GetLevelsUnlocked() and large enough to cover the position counted from one.
	/// Example: with counts {3, 6} and 4 unlocked, only 3 is reached, so positions 0 to 2 are free
	/// and 3 is not. With 6 unlocked, positions 0 to 5 are free. An empty counts array leaves every
	/// position not free.
	/// </summary>
	public static bool IsFreeLevel(int index) {
		for(int i = 0; i < ACCOUNT.FREE_LEVELS_COUNTS.Length; i++) {
			int		count		= ACCOUNT.FREE_LEVELS_COUNTS[i];

			// index + 1 turns the zero-based position into the number of levels up to and
			// including it, so index 2, the third level, needs a count of 3 or more. For index -1
			// the sum is 0, which passes this half for any non-negative count.
			if(ACCOUNT.GetLevelsUnlocked() >= count && index + 1 <= count) {
				return true;
			}
		}
		
		// Reached when no count passes both tests, including when the unlocked total has reached
		// none of the counts.
		return false;
	}

}
