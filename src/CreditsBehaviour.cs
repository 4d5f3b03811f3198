/*
 * Runs the credits panel: it fills localized labels, removes web addresses from the name labels on
 * the casual-portal platform, and sets up scrolling. It also holds a hidden code entry. Five
 * presses on ButtonCode open a message box, confirming it opens the touch keyboard, and Update
 * polls that keyboard until it reports done. The typed text, or the last text seen before done,
 * then goes through SjekkTeksten. That method matches fixed keywords first, then dash-separated
 * codes, then compact codes. Codes checked against a letter checksum and the current ISO week
 * raise the star count, mark packs as bought through BuyBehaviour.PurchasedPack, and turn off the
 * rating prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreditsBehaviour : NorvitiaPanel
{
    public tk2dTextMesh LabelCreditsVersion;
    public tk2dTextMesh LabelCreditsCreated;
    public tk2dTextMesh LabelCreditsUrl;
    public tk2dTextMesh LabelCreditsNamesCreated;
    public tk2dTextMesh LabelCreditsArt;
    public tk2dTextMesh LabelCreditsNamesArt;
    public tk2dTextMesh LabelCreditsMusic;
    public tk2dTextMesh LabelCreditsNamesMusic;
    public tk2dTextMesh LabelCreditsMusicExtra;
    public tk2dUIScrollableArea ScrollableArea;
    public tk2dUIScrollbar Scrollbar;

    public ScrollHelperBehavior ScrollHelper;
    
    /// <summary>
    /// Counts ButtonCode presses; it is reset on each OnShow and after reaching five.
    /// </summary>
    private int codeCounter;
    /// <summary>
    /// Non-null only while a code entry keyboard is open; Update polls it and sets it back to null
    /// once it is done.
    /// </summary>
    private TouchScreenKeyboard keyboard;
    /// <summary>
    /// Last non-final keyboard text, kept so the code can still be checked if the final text
    /// differs.
    /// </summary>
    private string previousKey = string.Empty;

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelMainCredits;
    }

    public override PANEL_TYPE GetPanelType()
    {
        return NorvitiaPanel.PANEL_TYPE.MAIN;
    }

    public override void OnShow()
    {
        SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive( true );
        SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive( false );
        SceneMain.Instance.OnPanelBarBackClicked = this.ButtonBack;

        bool isCasual = ( NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal );

        this.LabelCreditsVersion.text = Globals.GAMENAME + ( Globals.Is2x ? " HD" : string.Empty ) + " v1.1.9";
        // maxChars matches the text length so the full string is rendered after Commit.
        this.LabelCreditsVersion.maxChars = this.LabelCreditsVersion.text.Length;
        this.LabelCreditsVersion.Commit();

        this.LabelCreditsCreated.text = Globals.TextManager.GetText( "credits created by" );
        this.LabelCreditsCreated.maxChars = this.LabelCreditsCreated.text.Length;
        this.LabelCreditsCreated.Commit();

        this.LabelCreditsArt.text = Globals.TextManager.GetText( "credits art by" );
        this.LabelCreditsArt.maxChars = this.LabelCreditsArt.text.Length;
        this.LabelCreditsArt.Commit();

        this.LabelCreditsMusic.text = Globals.TextManager.GetText( "credits music by" );
        this.LabelCreditsMusic.maxChars = this.LabelCreditsMusic.text.Length;
        this.LabelCreditsMusic.Commit();

        // Casual Portal wants no url
        if ( isCasual )
        {
            this.LabelCreditsUrl.text = this.LabelCreditsUrl.text.Replace( "studio.example", string.Empty );
            this.LabelCreditsUrl.Commit();

            // Removes the ".com" and ".org" endings from the name labels.
            this.LabelCreditsNamesCreated.text = this.LabelCreditsNamesCreated.text.Replace( ".com", string.Empty ).Replace( ".org", string.Empty );
            this.LabelCreditsNamesCreated.Commit();

            this.LabelCreditsNamesArt.text = this.LabelCreditsNamesArt.text.Replace( ".com", string.Empty ).Replace( ".org", string.Empty );
            this.LabelCreditsNamesArt.Commit();

            this.LabelCreditsNamesMusic.text = this.LabelCreditsNamesMusic.text.Replace( ".com", string.Empty ).Replace( ".org", string.Empty );
            this.LabelCreditsNamesMusic.Commit();
        }

        // Wheel step as a fraction of content; a content length of 700 gives 0.05 per wheel notch.
        this.Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35f / this.ScrollableArea.ContentLength;
        this.Scrollbar.Value             = 0;

        this.ScrollHelper.FadeInScrollbar( 1.5f );

        this.codeCounter = 0;
    }

    private void OnScroll()
    {
        this.ScrollHelper.FadeInScrollbar( 1.5f );
    }

    public void ButtonBack()
    {
        SceneMain.Instance.TheOptionsBehaviour.Activate( -1f );
    }

    public void ButtonCode()
    {
        this.codeCounter++;

        // The fifth press opens the prompt and resets the count; the OK reply opens the keyboard.
        if ( this.codeCounter >= 5 )
        {
            this.codeCounter = 0;

            SceneMain.Instance.TheMessageBoxBehaviour.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                                            "Press OK to enter code.",
                                                            Globals.TextManager.GetText( "OK" ),
                                                            string.Empty,
                                                            string.Empty,
                                                            this.skrivInnTall,
                                                            false );
        }
    }
    
    /// <summary>
    /// Reads the message box's own text field instead of the touch keyboard, and only on CONFIRM.
    /// </summary>
    private void skrivInnTallDesktop( MessageBoxBehaviour.MSGBOX_RESULT result )
    {
        if ( result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM )
        {
            if ( false == this.SjekkTeksten( SceneMain.Instance.TheMessageBoxBehaviour.TextInput.Text ) )
            {
                SceneMain.Instance.TheMessageBoxBehaviour.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                                                    "Invalid code.",
                                                                    Globals.TextManager.GetText( "OK" ),
                                                                    string.Empty,
                                                                    string.Empty,
                                                                    null,
                                                                    false );
            }
        }
    }

    private void skrivInnTall( MessageBoxBehaviour.MSGBOX_RESULT result )
    {
        // Opens an empty default keyboard; its text is read in Update, not here.
        this.keyboard = TouchScreenKeyboard.Open( string.Empty , TouchScreenKeyboardType.Default, false, false, false, false, string.Empty );
    }

    void Update()
    {
        if ( null == this.keyboard )
            return;
        
        // While typing, the latest text is remembered; the value at the moment of done is not
        // copied here.
        if ( this.previousKey != this.keyboard.text && !this.keyboard.done )
            this.previousKey = this.keyboard.text;

        if ( this.keyboard.done )
        {
            // Codes are compared in lower case with all spaces removed, so "AB CD" becomes "abcd".
            string key = this.keyboard.text.ToLower( ).Replace( " ", string.Empty ).Trim( );
            string previous = this.previousKey.ToLower( ).Replace( " ", string.Empty ).Trim( );

            // it means back key was probably pressed.
            if ( false == this.SjekkTeksten( previous ) && false == this.SjekkTeksten( key ) )
                SceneMain.Instance.TheMessageBoxBehaviour.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                                            "Invalid code.",
                                                            Globals.TextManager.GetText( "OK" ),
                                                            string.Empty,
                                                            string.Empty,
                                                            null,
                                                            false );

            // Clearing the keyboard stops polling until the next code prompt.
            this.keyboard = null;
        }
    }

    /// <summary>
    /// Tries each code form in order and returns true for the first one that is handled. Keywords
    /// must match exactly. A text containing "-" is tried as a dash code and then, if that fails,
    /// as a compact code. Any other text is tried only as a compact code.
    /// </summary>
    private bool SjekkTeksten( string text )
    {
        if ( text.Equals( "online" ) )
        {
            NorvitiaNetwork.Instance.CheckCode();
            return true;
        }

        if ( text.Equals( "email" ) )
        {
            Globals.TheSavegame.Save( true );
            // Saves first so the emailed string reflects the current state.
            Prime31.EtceteraAndroid.showEmailComposer( "questions@studio.example", Globals.GAMENAME + " - Save", "Save:\n\n'" + Globals.TheSavegame.GetSaveAsString() + "'\n\nDevice: " + SystemInfo.deviceModel + ", " + SystemInfo.operatingSystem + "\nVersion: " + Globals.VERSION + " - " + Globals.VERSIONCODE + "\n\nEnd.", false );
            return true;
        }

        if ( text.Equals( "loadsave" ) )
        {
            // Stopping before starting keeps only one download of the save running.
            StopCoroutine( "ThreadLoadSave" );
            StartCoroutine( "ThreadLoadSave" );
            return true;
        }

        if ( text.Contains( "-" ) && this.SjekkTallet2( text ) )
        {
            SceneMain.Instance.TheMessageBoxBehaviour.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                                            "Updated!",
                                                            Globals.TextManager.GetText( "OK" ),
                                                            string.Empty,
                                                            string.Empty,
                                                            null,
                                                            false );
            
            return true;
        }

        if ( this.SjekkTallet( text ) )
        {
            SceneMain.Instance.TheMessageBoxBehaviour.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                                            "Updated!",
                                                            Globals.TextManager.GetText( "OK" ),
                                                            string.Empty,
                                                            string.Empty,
                                                            null,
                                                            false );
            
            return true;
        }

        return false;
    }

    IEnumerator ThreadLoadSave()
    {
        // Fetches the save text over HTTP and waits for the request to finish.
        WWW www = new WWW( "https://www.studio.example/save.txt" );
        yield return www;

        // Only a finished request with no error and non-empty text replaces the stored save. On
        // failure nothing changes.
        if ( null != www && false == string.IsNullOrEmpty( www.text ) && string.IsNullOrEmpty( www.error ) )
        {
            PlayerPrefs.SetString( "save", www.text );
            PlayerPrefs.Save();

            // The in-memory savegame is dropped before quitting, after the new text has been
            // written to PlayerPrefs.
            Globals.TheSavegame = null;

            Application.Quit();
        }
    }
    
    /// <summary>
    /// Compact code: letter 0 sets the week limit, letters 1 and 2 hold the star count, the letters
    /// between index 3 and the last hold pack codes, and the last letter is a checksum. Any
    /// exception inside returns false.
    /// </summary>
    private bool SjekkTallet( string tallet )
    {
        try
        {
            if ( string.IsNullOrEmpty( tallet ) == true )
                return false;
            
            int totalTallet = 0;
            // Checksum: the sum of (letter - 'a') over every character except the last, mod 26,
            // must equal the last letter's index. For "abc?" that is 0 + 1 + 2 = 3, so the last
            // letter must be 'd'.
            for ( int i = 0; i < tallet.Length - 1; i++ )
            {
                totalTallet += tallet[i] - 97;
            }
            totalTallet %= 26;
            if ( totalTallet != tallet[ tallet.Length - 1 ] - 97 )
                return false;

            // The first letter's index times two, plus two, is the last ISO week the code is
            // accepted. 'c' gives 4 + 2 = 6, so the code works through week 6. Week 53 is folded
            // to 1.
            int weekIndex           = ( ( tallet[0] - 97 ) * 2 )    ;
            int weekIndex2          = weekIndex + 2;
            int currentWeek         = this.GetIso8601WeekOfYear( System.DateTime.Now );

            if ( weekIndex2 > 52 )
                weekIndex2 -= 52;
            if ( currentWeek > 52 )
                currentWeek -= 52;

            if ( currentWeek > weekIndex2 )
                return false;
            
            string stars            = tallet[1].ToString() + tallet[2].ToString();
            // Two base-26 letters times 100, clamped to 0..100000; "bc" gives 28 and so 2800
            // stars. StarsCount is only ever raised.
            int numStars            = this.fromBase26( stars );
            numStars                *= 100;
            numStars                = Mathf.Clamp( numStars, 0, 100000 );

            if ( numStars > Globals.TheOptions.StarsCount )
                Globals.TheOptions.StarsCount = numStars;

            // The middle part is shifted back by one letter, with 'a' becoming 'z', and read as
            // two-letter pack codes. Each code that matches a pack group is marked as purchased.
            string puzzles          = tallet.Substring( 3, tallet.Length - 4 );

            if ( false == string.IsNullOrEmpty( puzzles ) )
            {
                puzzles    = this.RotateString( puzzles, -1 );

                for ( int i = 0; i < puzzles.Length; i = i + 2 )
                {
                    string puzzleId = puzzles[i].ToString() + puzzles[i + 1].ToString();
                    PackDataGroup pdg     = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupListCode( puzzleId.ToLower() );
                    
                    if ( null != pdg )
                        SceneMain.Instance.TheBuyBehaviour.PurchasedPack( pdg );
                }
            }

            Globals.TheOptions.RateShow        = false;
            Globals.TheOptions.RateAskCount    = 0;
            Globals.TheOptions.DidRate        = true;
        }
        
        catch ( System.Exception )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Dash code: part 0 is the week letter followed by the first bit block; the next parts are
    /// further blocks, each shifted back by its own amount. The last part is a checksum read with
    /// alpha2num. It needs at least one dash, and any exception returns false.
    /// </summary>
    private bool SjekkTallet2( string tallet )
    {
        try
        {
            if ( string.IsNullOrEmpty( tallet ) == true )
                return false;

            string[] parts = tallet.Split( new string[] { "-" }, System.StringSplitOptions.None );

            if ( parts.GetUpperBound( 0 ) <= 0 )
                return false;

            int totalTallet = 0;
            string lastChar = string.Empty;
            // The checksum adds the letter indexes of every character except dashes and the final
            // two characters. The total is taken mod 702 and raised to at least 26, so the last
            // part always has two or more letters. A sum of 30 needs the last part "ae", since (1
            // * 26 + 5) - 1 = 30.
            for ( int i = 0; i < tallet.Length - 2; i++ )
            {
                if ( tallet[ i ] == '-' )
                    continue;

                totalTallet += tallet[i] - 97;
            }
            
            totalTallet %= 26 * 27;
            if ( totalTallet < 26 )
                totalTallet = 26;

            lastChar = parts[ parts.GetUpperBound( 0 ) ];

            if ( totalTallet != this.alpha2num( lastChar ) )
                return false;

            // Same week window as SjekkTallet, based on the first character.
            int weekIndex           = ( ( tallet[ 0 ] - 97 ) * 2 )    ;
            int weekIndex2          = weekIndex + 2;
            int currentWeek         = this.GetIso8601WeekOfYear( System.DateTime.Now );

            if ( weekIndex2 > 52 )
                weekIndex2 -= 52;
            if ( currentWeek > 52 )
                currentWeek -= 52;

            if ( currentWeek > weekIndex2 )
                return false;

            long bigone1 = 0;
            long bigone2 = 0;
            long bigone3 = 0;
            long bigone4 = 0;

            // A block is read only when a later part exists, so the final, checksum part is never
            // decoded. With "x-y-z", blocks 1 and 2 are read and "z" is the checksum. Parts 1, 2
            // and 3 are shifted back by 2, 5 and 7 with wraparound.
            if ( parts.GetUpperBound( 0 ) >= 1 && parts[ 0 ].Length >= 2)
                bigone1 = this.alpha2num( parts[ 0 ].Substring( 1 ) );

            if ( parts.GetUpperBound( 0 ) >= 2 && parts[ 1 ].Length >= 1)
                bigone2 = this.alpha2num( this.RotateStringCorrect( parts[ 1 ].ToLower(), -2 ) );

            if ( parts.GetUpperBound( 0 ) >= 3 && parts[ 2 ].Length >= 1)
                bigone3 = this.alpha2num( this.RotateStringCorrect( parts[ 2 ].ToLower(), -5 ) );

            if ( parts.GetUpperBound( 0 ) >= 4 && parts[ 3 ].Length >= 1)
                bigone4 = this.alpha2num( this.RotateStringCorrect( parts[ 3 ].ToLower(), -7 ) );

            // Bit i of block k selects pack number i + 1 + 32k. For example, bit 0 of the second
            // block selects pack 33, and only bits 0..31 are tested.
            if ( bigone1 != 0 )
            {
                for ( int i = 0; i < 32; i++ )
                {
                    if ( this.checkBit( bigone1, i) )
                    {
                        PackDataGroup pdg       = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupListNumCode( i + 1 + ( 0 * 32 ) );
                    
                        if ( null != pdg )
                            SceneMain.Instance.TheBuyBehaviour.PurchasedPack( pdg );
                    }
                }
            }

            if ( bigone2 != 0 )
            {
                for ( int i = 0; i < 32; i++)
                {
                    if ( this.checkBit(bigone2, i) )
                    {
                        PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupListNumCode( i + 1 + ( 1 * 32 ) );
                    
                        if ( null != pdg )
                            SceneMain.Instance.TheBuyBehaviour.PurchasedPack( pdg );
                    }
                }         
            }
            
            if ( bigone3 != 0 )
            {
                for ( int i = 0; i < 32; i++ )
                {
                    if ( this.checkBit( bigone3, i ) )
                    {
                        PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupListNumCode( i + 1 + ( 2 * 32 ) );
                    
                        if ( null != pdg )
                            SceneMain.Instance.TheBuyBehaviour.PurchasedPack( pdg );
                    }
                }
            }
            
            if ( bigone4 != 0 )
            {
                for ( int i = 0; i < 32; i++ )
                {
                    if ( this.checkBit( bigone4, i ) )
                    {
                        PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupListNumCode( i + 1 + ( 3 * 32 ) );
                    
                        if ( null != pdg )
                            SceneMain.Instance.TheBuyBehaviour.PurchasedPack( pdg );
                    }
                }
            }

            Globals.TheOptions.RateShow        = false;
            Globals.TheOptions.RateAskCount    = 0;
            Globals.TheOptions.DidRate        = true;
        }
        
        catch ( System.Exception )
        {
            return false;
        }

        return true;
    }

    private bool checkBit( long value, int n )
    {
        // Tests bit n in a 64-bit value; the cast keeps the shift in long so that n up to 63 is
        // valid.
        return ( ( value & ( (long)1 << n ) ) != 0 );
    }

    /// <summary>
    /// Reads letters as bijective base 26 (A = 1 .. Z = 26) and subtracts one, case-insensitively.
    /// "A" gives 0, "Z" gives 25 and "AA" gives 26.
    /// </summary>
    private long alpha2num( string a )
    {
        string alpha = a.ToUpper();
        int n   = alpha.Length;
        long  num = 0;

        for ( int i = 0; i < n; i++ )
            num = num * 26 + alpha[ i ] - 'A' + 1;

        return num - 1;
    }

    /// <summary>
    /// Inverse of alpha2num: 0 gives "A" and 26 gives "AA". The loop ends once the quotient minus
    /// one is negative.
    /// </summary>
    private string num2alpha( long n )
    {
        string buf = string.Empty;
        
        for ( long i = n; i >= 0; i = i / 26 - 1 )
            buf = (char)( i % 26 + 'A' ) + buf;

        return buf;
    }

    /// <summary>
    /// Shifts each character by way. Anything past 'z' becomes 'a' and anything below 'a' becomes
    /// 'z', so only a one-step shift wraps exactly: 'a' shifted by -1 gives 'z', but 'b' shifted by
    /// -2 also gives 'z'.
    /// </summary>
    public string RotateString( string text, int way )
    {
        string newString = string.Empty;

        for ( int i = 0; i < text.Length; i++ )
        {
            char c = text[i];

            c = (char)( c + way );

            if ( c > 'z' )
                c = 'a';
            if ( c < 'a' )
                c = 'z';

            newString += c.ToString();
        }

        return newString;
    }

    /// <summary>
    /// Shifts each character by way and wraps by 26, so 'b' shifted by -2 gives 'z'. This is exact
    /// for lowercase letters and shifts of up to 26.
    /// </summary>
    public string RotateStringCorrect( string text, int way )
    {
        string newString = string.Empty;

        for ( int i = 0; i < text.Length; i++ )
        {
            char c = text[i];

            c = (char)( c + way );

            if ( c > 'z' )
                c = (char)( c - 26 );
            if ( c < 'a' )
                c = (char)( c + 26 );

            newString += c.ToString();
        }

        return newString;
    }

    /// <summary>
    /// Writes a number in base 26 with 'a' as 0, most significant digit first. 28 gives "bc", and 0
    /// gives an empty string. The sign is dropped first.
    /// </summary>
    public string toBase26( int number )
    {
        number     = Mathf.Abs( number );
        string s = string.Empty;
     
        while ( number > 0 )
        {
            int c = number % 26;
            s = (char)( c + 'a' ) + s;
            number = ( number - c ) / 26;
        }
     
        return s;
    }

    /// <summary>
    /// Inverse of toBase26: "bc" gives 1 * 26 + 2 = 28. Null or empty gives 0, and characters are
    /// not checked to be letters.
    /// </summary>
    public int fromBase26( string number )
    {
        int value = 0;
     
        if ( number != null && number.Length > 0 )
        {
            value = number[ 0 ] - 'a';

            for ( int i = 1; i < number.Length; i++ )
            {
                value *= 26;
                value += number[ i ] - 'a';
            }
        }
     
        return value;
    }

    /// <summary>
    /// Moving Monday to Wednesday forward three days makes the .NET first-four-day-week result
    /// agree with ISO 8601 near year boundaries. The result is 1..53.
    /// </summary>
    public int GetIso8601WeekOfYear( System.DateTime time )
    {
        System.DayOfWeek day = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetDayOfWeek( time );

        if ( day >= System.DayOfWeek.Monday && day <= System.DayOfWeek.Wednesday )
        {
            time = time.AddDays( 3 );
        }

        return System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear( time, System.Globalization.CalendarWeekRule.FirstFourDayWeek, System.DayOfWeek.Monday );
    }
}
