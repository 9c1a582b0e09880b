/*
 * Holds every on-screen string as an array with one entry per supported language, and tracks which
 * language is current. Callers pass one of these arrays to Translate, which returns the entry at
 * the index given by the numeric value of LANGUAGE_DEFAULT; the two-dimensional help table is
 * indexed by message number first and language second. SetLanguageByString is the only method here
 * that changes the language: it sets LANGUAGE_DEFAULT and the translator default together, then
 * calls Translator.ChangeUpdateables. All state is static, so the strings and the chosen language
 * are shared across the whole game without an instance.
 */
using UnityEngine;

/// <summary>
/// Although it derives from MonoBehaviour, every member is static, so code reaches them through the
/// type name and never needs a component instance.
/// </summary>
public class Lang : MonoBehaviour
{
    public Lang()
    {
    }

    /// <summary>
    /// This field must stay above every string that uses it. Static field initializers run from top
    /// to bottom, so if it moved below them, the concatenations would read null and the line breaks
    /// would silently disappear from the descriptions.
    /// </summary>
    private static string ENTER  = "\n";

    /// <summary>
    /// The numeric values EN 0, ES 1 and PT 2 are the indexes into every text array below. Each
    /// array must list its entries in this same order, and adding a language means adding an entry
    /// at the same position in every array.
    /// </summary>
    public enum Languages
    {
        EN,
        ES,
        PT
    }

    /// <summary>
    /// The current language, read by both Translate overloads and by LangImage.Change. It starts as
    /// EN. Because it is a public static field, code can also write it directly, but then the
    /// translator default is not changed with it and ChangeUpdateables is not called.
    /// </summary>
    public static Languages LANGUAGE_DEFAULT = Languages.EN;    
    /// <summary>
    /// Every array has exactly three entries, in the order English, Spanish, Portuguese. A shorter
    /// array throws IndexOutOfRangeException in Translate once the missing language is selected.
    /// </summary>
    public static string[] Attention = new string[]{ "Attention", "Atención", "Atenção" };
    public static string[] AreYouSureQuit = new string[]{ "Are you sure you want to quit the game?", "¿Estás seguro de cerrar el juego?", "Tem certeza de que quer sair do jogo?"};

    public static string[] TimeIsUp = new string[]{ "Time is up!", "¡Se acabó el tiempo!", "O tempo acabou!" };
    public static string[] NotEnoughtCoins = new string[]{ "Not enough coins to continue playing. Get more?", "No tienes monedas suficientes, para continuar jugando.", "Não tem moedas suficientes para continuar jogando." };
    public static string[] BuyMore = new string[]{ "Please buy more coins.", "Debes comprar más monedas.", "Tem que comprar mais moedas." };

    public static string[] TutorialComplete = new string[]{ "Tutorial Complete", "Tutorial Completo", "Tutorial Completo"};
    public static string[] GameOver = new string[]{ "Game Over.", "Fin del Juego", "Fim do Jogo" };
    public static string[] NoMoreMoves = new string[]{ "No more moves possible.", "No tienes movimientos posibles", "Não há mais movimentos possíveis"};
    /// <summary>
    /// Entries containing {0} are composite-format templates: translate first, then fill in the
    /// value. For example, string.Format(Lang.Translate(StageFormat), 3) gives "Nivel 3" while
    /// Spanish is current.
    /// </summary>
    public static string[] TipFormat = new string[]{"Tip {0}", "Tip {0}", "Dica {0}"};
    public static string[] StageFormat = new string[]{"Stage {0}", "Nivel {0}", "Nível {0}"};
    public static string[] StageCompleteFormat = new string[]{"Stage {0}", "Nivel {0}", "Nível {0}"};
    /// <summary>
    /// These are the same bare placeholder in all three languages, so translating them never
    /// changes the result: formatting with 250 gives "250" in any language.
    /// </summary>
    public static string[] ScoreFormat = new string[]{"{0}", "{0}", "{0}"};
    public static string[] TimeFormat = new string[]{"{0}", "{0}", "{0}"};
    public static string[] CoinsFormat = new string[]{"{0}", "{0}", "{0}"};

    /// <summary>
    /// Seven rows, one per message number 0 to 6, each with three language columns. They are read
    /// through Translate(id, HelpMessages); id 6 returns the last row, and 7 or a negative id
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static string[,] HelpMessages = new string[,]{
        { "Connect gems to equal the number 10.", "Conecta dos gemas para sumarlas y conseguir el número 10", "Conecte jóias para adicioná-las e obter o número 10" },
        { "Excellent! You can touch each special gem to activate. Try Now.", "¡Excelente! Toca las gemas especiales para activarlas. Intentalo ahora.", "Excelente! Toque as gemas especiais para ativá-las. Experimente agora." },
        { "Good Job! Now you must lower the special gem to the bottom of the board to complete the level.", "¡Muy bien! Ahora debes bajar la Gema del Tesoro. Para completar el nivel.", "Ok. Agora você deve tomar a Jóia do Tesouro. Para completar o nível." },
        { "Good Job! When you activate each special gem, you are using Mana Power. Be careful because it’s not unlimited, so use it wisely.", "¡Muy bien! Cuando activas las Gemas especiales estás usando Maná, pero recuerda no es infinito.", "Ok. Quando você ativar as jóias especiais estão usando Mana, mas lembre-se que não é infinito. " },
        { "Good Job! The tortoise magic will become active soon, when it does, use it fast.", "¡Muy bien! La magia de la tortuga se activa por tiempo, una vez lista puedes usarla.", "Muito bem! A tartaruga mágica é ativado pelo tempo, uma vez que esteja lista pode usar." },
        { "Excellent job! Now you have to practice.", "¡Excelente! Ahora es tiempo de practicar un poco.", "Excelente! Agora é o tempo para praticar um pouco." },
        { "Awesome! Now you are ready to find the Mayan Treasure. But you must hurry up because time will run out quickly.", "¡Espectacular! Ahora estas listo para encontrar el Tesoro Maya. Pero debes apresurarte, no tienes mucho tiempo", "Ótimo! Agora você está pronto para encontrar o tesouro Maya. Mas você deve se apressar, não temos muito tempo " } };


    public static string[] HelpTipTortoiseMessage = new string[]{"Tortoise", "Tortuga", "Tartaruga"};
    public static string[] HelpTipFreezeMessage = new string[]{"Freeze", "Congelar", "Congelar"};
    public static string[] HelpTipManaMessage = new string[]{"Mana", "Maná", "Mana"};
    public static string[] HelpTipTreasureMessage = new string[]{"Treasure", "Tesoro", "Tesouro"};
    public static string[] HelpTipClockMessage = new string[]{"Clock", "Reloj", "Relógio"};
    public static string[] HelpTipSpecialGemsMessage = new string[]{"Special Gems", "Gemas Especiales", "Jóias Especiais"};

    public static string[] InternetConnectionFail = new string[]{ "Internet not available", "Internet no disponible", "Internet não disponível"};
    public static string[] FBLoginCancelled = new string[]{ "Login was cancelled or Internet connection not available.", "Se canceló el Login o no hay conección a Internet disponible.", "O login foi cancelado ou não  tem conexão à Internet disponível."};

    public static string[] FBShare = new string[]{ "Share on Facebook", "Compartir en Facebook", "Compartilhar no Facebook"};
    public static string[] FBWantToShare = new string[]{ "Do you want share your progress?", "¿Quieres compartir tu progreso?", "Você quer compartilhar o seu progresso?" };
    /// <summary>
    /// {0} receives the stage number, so formatting the English entry with 12 gives a Stage 12
    /// message. Each entry embeds its link in the text, so changing a link means editing both this
    /// array and the matching link array further down.
    /// </summary>
    public static string[] FBSharedMessage = new string[]{"Mayan Temple 2: Stage {0} Complete. Think you can beat me? Play now: http://share.example/ios-en",
        "Mayan Temple 2: Nivel {0} Completo. Para jugarlo: http://share.example/ios-es",
        "Mayan Temple 2: Nível {0} Completo. Para jogar-lo: http://share.example/ios-en"};

    public static string[] FBSharedMessageMap = new string[]{"Mayan Temple 2, Game for iOS. Think you can beat me? Try now: http://share.example/ios-en",
        "Mayan Temple 2, Juego para iOS. Para jugarlo: http://share.example/ios-es",
        "Mayan Temple 2, Jogo para iOS. Para jogar-lo: http://share.example/ios-en"};

    /// <summary>
    /// These mirror the two arrays above but name Android instead of iOS. Nothing in this class
    /// checks the platform, so the caller picks which set to use.
    /// </summary>
    public static string[] FBSharedMessageAndroid = new string[]{"Mayan Temple 2: Stage {0} Complete. Think you can beat me? Play now: https://share.example/android-en", 
        "Mayan Temple 2: Nivel {0} Completo. Para jugarlo: https://share.example/android-es", 
        "Mayan Temple 2: Nível {0} Completo. Para jogar-lo: https://share.example/android-pt"};

    public static string[] FBSharedMessageMapAndroid = new string[]{"Mayan Temple 2, Game for Android. Think you can beat me? Try now: https://share.example/android-en",
        "Mayan Temple 2, Juego para Android. Para jugarlo: https://share.example/android-es",
        "Mayan Temple 2, Jogo para Android. Para jogar-lo: https://share.example/android-pt"};

    public static string[] FBSuccesfully = new string[]{ "Shared successfully.", "Se ha compartido con éxito.", "Compartilhado com sucesso." };
    /// <summary>
    /// {0} is the number of coins won; with 50, the English entry reads "Shared successfully, you
    /// have won 50 coins!".
    /// </summary>
    public static string[] FBSuccesfullyCoins = new string[]{ "Shared successfully, you have won {0} coins!", "¡Se ha compartido con éxito, has ganado {0} monedas!", "Compartilhado com sucesso, você ganhou {0} moedas!" };
    public static string[] FBError = new string[]{ "There was an error while sharing, try again later.", "Hubo un error mientras se publicaba, intenta nuevamente más tarde.", "Houve um erro durante a publicação, tente novamente mais tarde."};
    public static string[] FBWaitForSharing = new string[]{ "Please wait while we share the photo.", "Espera mientras se publica tu imagen.", "Por favor, aguarde enquanto compartilha sua imagem"};
    public static string[] FBWaitForRestoring = new string[]{ "Please wait while restoring transaction.", "Espera mientras restauramos las compras.", "Por favor, aguarde."};

    public static string[] MarketCancelled = new string[]{ "Was cancelled.", "Se ha cancelado.", "Foi cancelado"};
    public static string[] MarketError = new string[]{ "There was an error, try again later.", "Hubo un error, intenta nuevamente más tarde.", "Houve um erro, tente novamente mais tarde." };
    public static string[] Congratulations = new string[]{ "Congratulations!", "¡Felicitaciones!", "Parabens!" };
    public static string[] EarnCoins = new string[]{ "Excellent, you have won {0} coins!", "¡Excelente, has ganado {0} monedas!", "Ótimo, você ganhou {0} moedas!" };
    public static string[] NoCredit = new string[]{ "No credits!", "Sin crédito", "Nenhum crédito" };
    public static string[] Sorry = new string[]{ "Sorry!", "Disculpas", "Desculpe" };
    public static string[] NotEnoughtCoinsBuying = new string[]{ "You do not have enough coins to continue.", "No tienes monedas para realizar esta compra.", "Você não tem moedas suficientes para continuar." };
    public static string[] PurchaseNotPossible = new string[]{ "This purchase is not possible.", "Esta compra no es posible.", "Esta compra não é possível" };
    public static string[] AlreadyHaveSomeUpdates = new string[]{ "You already have some of these.", "Ya tienes estas actualizaciones.", "Você já tem essas atualizações." };
    public static string[] Connecting = new string[]{ "Connecting to store...", "Conectando...", "Conectando..." };

    /// <summary>
    /// Takes four placeholders: {0} coins, {1} mana amount, {2} freeze seconds and {3} stage
    /// seconds. string.Format needs at least four arguments here, or it throws FormatException.
    /// ENTER places each item on its own bullet line.
    /// </summary>
    public static string[] StarterPackDescription = new string[]{"* {0} coins." + ENTER + "* Mana {1} ounces." + ENTER + "* Time freeze {2} seconds." + ENTER + "* Stage time {3} seconds.",
        "* {0} monedas." + ENTER +  "* {1}cc de Maná." + ENTER + "* {2} segundos de Congelación." + ENTER + "* Tiempo de juego {3} segundos",
        "* {0} moedas." + ENTER +  "* {1}cc de Maná." + ENTER + "* {2} segundos de Congelamento." + ENTER + "* Tempo de jogo {3} segundos"};

    /// <summary>
    /// Each description format from here on takes a single {0}, and ENTER splits the text into two
    /// bullet lines.
    /// </summary>
    public static string[] TurtleGoldenDescriptionFormat = new string[]{"* Apply magic power," + ENTER + "* Rechargeable every {0} seconds.",
        "* Tiene un poder especial," + ENTER +  "* Recargable cada {0} segundos.",
        "* Tem un poder especial," + ENTER +  "* Recarregável cada {0} segundos."};
    public static string[] ManaBottleDescriptionFormat = new string[]{"* {0} ounces." + ENTER + "* Rechargeable with combos.",
        "* {0} cc." + ENTER +  "* Recargable con combos.",
        "* {0} cc." + ENTER +  "* Recarregável com combos."};
    public static string[] StageTimeDescriptionFormat = new string[]{"* {0} seconds of playing time." + ENTER + "* Rechargeable with combos.",
        "* {0} segundos de tiempo de juego." + ENTER +  "* Recargable con combos.",
        "* {0} segundos do tempo de jogo." + ENTER +  "* Recarregável com combos."};
    public static string[] TimeFreezeDescriptionFormat = new string[]{"* Freeze time for {0} seconds." + ENTER + "* Rechargeable by time.",
        "* Congelación de tiempo por {0} segundos." + ENTER +  "* Recargable por tiempo.",
        "* Congelamento do tempo por {0} segundos." + ENTER +  "* Recarregável x tempo."};
    public static string[] Pack1DescriptionFormat = new string[]{"* One Pack Of Mayan Coins." + ENTER + "* Total coins {0}.",
        "* Pack simple de monedas" + ENTER +  "* Total de monedas {0}.",
        "* Pacote simple de moedas" + ENTER +  "* Total de moedas {0}."};
    public static string[] Pack2DescriptionFormat = new string[]{"* One Bag Of Mayan Coins." + ENTER + "* Total coins {0}.",
        "* Una bolsa de Monedas." + ENTER +  "* Total de monedas {0}.",
        "* Uma sacola de Moedas." + ENTER +  "* Total de moedas {0}."};
    public static string[] Pack3DescriptionFormat = new string[]{"* One Golden Pack Of Mayan Coins" + ENTER + "* Total coins {0}.",
        "* Mega Pack de monedas" + ENTER +  "* Total de monedas {0}.",
        "* Mega Pacote de moedas" + ENTER +  "* Total de moedas {0}."};

    /// <summary>
    /// Together with the title and platform arrays that follow, these hold the same pieces that
    /// appear already joined in the full share messages above.
    /// </summary>
    public static string[] FBSharedLink = new string[]{ "http://share.example/ios-en", "http://share.example/ios-es", "http://share.example/ios-en" };
    public static string[] FBSharedLinkAndroid = new string[]{ "https://share.example/android-en", "https://share.example/android-es", "https://share.example/android-pt" };
    /// <summary>
    /// The text is the same in every language but stays an array so it goes through Translate like
    /// every other string.
    /// </summary>
    public static string[] FBMayanTemple2 = new string[]{ "Mayan Temple 2", "Mayan Temple 2", "Mayan Temple 2" };
    public static string[] FBSharedGameFor = new string[]{ "Game for iOS.", "Juego para iOS.", "Jogo para iOS." };
    public static string[] FBSharedGameForAndroid = new string[]{ "Game for Android.", "Juego para Android.", "Jogo para Android." };

    public static string[] FBSelectFriend = new string[]{ "Please select a friend.", "Selecciona un amigo.", "Selecionar um amigo." };
    public static string[] FBSharingCoinsNone = new string[]{ "Your friend will not allow you to share this game with them.", "Tus amigos no permiten que compartas este juego con ellos.", "Seus amigos não permitiram que você compartilhe esse jogo com eles." };
    public static string[] FBCancelled = new string[]{ "Sharing was cancelled.", "Se ha cancelado.", "Foi cancelado." };
    public static string[] FBSharingCoins = new string[]{ "You are earn {0} coins.", "Has ganado {0} monedas.", "Tem ganado {0} moedas.”" };
    public static string[] EarnedCoins = new string[]{ "{0} coins earned.", "{0} monedas ganadas.", "{0} moedas ganhas.”" };




    /// <summary>
    /// Maps a two-letter code to a language using an exact, case-sensitive match. "ES" selects
    /// Spanish, but "es", "FR", an empty string or null all fall into the default branch and select
    /// English. Both defaults are written before Translator.ChangeUpdateables runs, so anything it
    /// refreshes already sees the new language.
    /// </summary>
    public static void SetLanguageByString(string lang)
    {
        switch(lang)
        {
            case "EN":
                LANGUAGE_DEFAULT = Languages.EN;
                // Every branch sets LANGUAGE_DEFAULT and TranslatorLanguages.DEFAULT as a pair, so
                // after this method the two settings always agree.
                TranslatorLanguages.DEFAULT = TranslatorLanguages.CODES.EN;
                break;
            case "ES":
                LANGUAGE_DEFAULT = Languages.ES;
                TranslatorLanguages.DEFAULT = TranslatorLanguages.CODES.ES;
                break;
            case "PT":
                LANGUAGE_DEFAULT = Languages.PT;
                TranslatorLanguages.DEFAULT = TranslatorLanguages.CODES.PT;
                break;
            default:
                LANGUAGE_DEFAULT = Languages.EN;
                TranslatorLanguages.DEFAULT = TranslatorLanguages.CODES.EN;
                break;
        }

        Translator.ChangeUpdateables();
    }
    /// <summary>
    /// Returns the entry at the current language's index, with any placeholders left unfilled. With
    /// PT selected, Translate(GameOver) reads index 2 and returns "Fim do Jogo". The array must not
    /// be null and must have an entry at that index.
    /// </summary>
    public static string Translate(string[] text)
    {
        return text[(int)LANGUAGE_DEFAULT];
    }
    
    /// <summary>
    /// Reads row id and the current language's column from a two-dimensional table such as
    /// HelpMessages. With ES selected, Translate(0, HelpMessages) returns the first Spanish help
    /// message; an id outside the rows throws IndexOutOfRangeException.
    /// </summary>
    public static string Translate(int id, string[,] text)
    {
        return text[id, (int)LANGUAGE_DEFAULT];
    }
}
