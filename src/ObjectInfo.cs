using UnityEngine;

// объект для информации об одном аудиовопрсосе
public class ObjectInfo : ObjBase
{
	public string type;
	public string txt_key; // ид текста
    public string txt_rus; // рус текст
    public string txt_eng; //англ текст

    public AudioClip audio_rus; // рус звук
    public AudioClip audio_eng; // англ звук
	
	public string message; // сообщение

    public void PlayAudio()
    {
        playAudio(getAudio());
    }

    // звук на текущем языке
    public AudioClip getAudio()
    {
        // Any language other than Russian gets the English audio.
        if (PUBLIC.language == Language.Russian)
        {
             return audio_rus;
        }
        else
        {
            return audio_eng;
        }
    }

    // текст
    public string getText()
    {
        if (PUBLIC.language == Language.Russian)
        {
            return txt_rus ;
        }
        else
        {
            return txt_eng;
        }
    }

    // получаем текст на всех языках
    public StringLocalized getTextLocalized()
    {
        StringLocalized sl = new StringLocalized();
        sl.ru = txt_rus;
        sl.en = txt_eng;

        return sl;
    }
}
