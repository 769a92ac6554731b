/*
 * Tracks score, wave and combo counters for a round and pushes them to the UI. Score holds raw
 * points, while the displayed score and the saved high score are ten times that. AddScore picks
 * the UI effect by type and always adds the given amount unchanged. Block drops feed
 * BlockWaveCheck, which advances the wave once enough drops have been counted.
 */
using UnityEngine;

public class ScoreControl : MonoBehaviour
{

	public enum TYPE
	{
		NO_COMBO = 0 ,
		COMBO,
		LINE,
		LINE_DOUBLE,
		LINE_TRIPLE,
		ALL_CLEAR,
		COLOR_CHANGE,
		NONE
	}

	UIManager uimanager;

	public int WaveCount { get; private set; }
	public int Score { get; private set; }


	int blockDropCount = 0;

	public int blockComboCount = 1;


	/// <summary>
	/// Indexes 0 to 5 line up with the cap of 5 that AddComboCount puts on blockComboCount.
	/// </summary>
	float[] comboMultArray = new float[] { 0 , 1f , 1.1f , 1.2f , 1.5f , 2f };


	public const int DIAMOND_SCORE_CHECK = 100;

	//COMBO
	public int ComboShowCount { get; private set; }
	int spBlockWaveCount = 0;

	public void Initialize( UIManager ui )
	{
		Score = 0;
		WaveCount = 1;
		ComboShowCount = 1;
		blockDropCount = 0;
		uimanager = ui;

		spBlockWaveCount = IngameManager.Instance.SpecialBlockWave;

		uimanager.ShowScore( Score );
	}

	public void ShowWave()
	{
		uimanager.ShowWave( WaveCount );
	}

	public void SetBestScore( int val )
	{
	}

	public void SetNewBestScore()
	{
	}

	public void BlockWaveCheck()
	{
		// The integer division equals 1 once blockDropCount reaches WaveBlockNumber and until it
		// reaches twice that; with 5 per wave, 4 drops give 0 and 5 give 1. A WaveBlockNumber of 0
		// throws DivideByZeroException.
		if( blockDropCount /( IngameManager.Instance.WaveBlockNumber ) == 1 )
		{
			WaveCount++;
			blockDropCount = 0;
            // Passes the wave just finished, since WaveCount was already raised.
            IngameManager.Instance.UImanager.UpdateWave(true , WaveCount - 1);
        }
		else
		{
			IngameManager.Instance.UImanager.UpdateWave( false , WaveCount );
		}

	}

	public void AddBlockDropCount()
	{
		blockDropCount++;
	}

	//스코어 추가 
	public void AddScore( TYPE type , int basic = 0 )
	{
		int scoreVal;

        switch( type )
        {
            case TYPE.NO_COMBO:
            case TYPE.COMBO:
                // Combo types show ComboShowCount in white; the line, clear and color types below
                // show 0 and a color from GetScoreColor. Types not listed add their points with no
                // effect.
                scoreVal = basic;
                
                uimanager.ScoreAddEffect(type , basic , ComboShowCount , Color.white);
                break;
            case TYPE.LINE:
            case TYPE.LINE_DOUBLE:
            case TYPE.LINE_TRIPLE:
            case TYPE.ALL_CLEAR:
            case TYPE.COLOR_CHANGE:
                scoreVal = basic;

                uimanager.ScoreAddEffect( type , basic , 0 , IngameManager.Instance.GetScoreColor(type, basic));
                break;
            default:
                scoreVal = basic;
                break;
        }

        AddTotalScore(scoreVal);
    }

    
	void AddTotalScore( int val )
	{
		Score += val;
        IngameManager.Instance.missionCtrl.ScoreMissionCheck(val);
        // The mission check gets the raw amount, but the UI shows ten times the total, so a Score
        // of 37 displays as 370.
        uimanager.ShowScore( Score * 10 );
    }

    void CheckGameOver() {
        // Reaching HealthPoint exactly already counts as a win.
        if (Score >= IngameManager.Instance.HealthPoint)
        {
            IngameManager.Instance.Win = true;
            IngameManager.Instance.GameOver = true;
            IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.GAME_OVER_EFFECT);
        }
    }

	public void AddScoreDiamond( bool isWin )
	{
		// Diamonds are granted from the raw Score, while the high score is compared and saved in
		// displayed units, Score * 10, and only when it is higher.
		DataManager.Instance.UpdateDiamondData( Score , TrackController.INGAME_MONEY.GAME_PLAY);

		var bestScore = Util.LoadIntData( DataManager.Instance.KEY_HIGHSCORE[IngameManager.Instance.DataStage.StageNumber] );
		if( bestScore < Score * 10 )
		{
			Util.SaveIntData( DataManager.Instance.KEY_HIGHSCORE[IngameManager.Instance.DataStage.StageNumber] , Score * 10);
		}
	}

    //combo 
    public void AddComboCount()
    {
        blockComboCount++;
        ComboShowCount++;
        // blockComboCount stops at 5 while ComboShowCount keeps growing; six calls from the reset
        // values give 5 and 7.
        blockComboCount = Mathf.Min(blockComboCount, 5);
    }

    public void ResetComboCount()
    {
        ComboShowCount = 1;
        blockComboCount = 1;
    }


}
