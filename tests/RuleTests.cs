/*
 * Rule checks that need no server: chip formatting in Lobby and MyGameManager, ordinal suffixes,
 * and the bet slider helpers on a Player in a loaded GamePlay_p scene, where static GameState
 * values are set by hand to choose each case.
 */
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class RuleTests : Harness
{
    [Fact]
    public void ChipAmountsShortenByTheirBand()
    {
        // Both formatters use a thousands separator below 10,000, but Lobby drops a trailing ".0"
        // (250K) while the table keeps one decimal for K (250.0K) and two for M (12.35M).
        var lobby = new Lobby();
        Assert.Equal(new[] { "9,876", "12.3K", "250K", "12.3M", "150M" },
            new[] { 9876, 12345, 250000, 12345678, 150000000 }.Select(lobby.kiloFormat));
        var table = new MyGameManager();
        Assert.Equal(new[] { "9,876", "12.3K", "250.0K", "12.35M", "150.0M" },
            new[] { 9876, 12345, 250000, 12345678, 150000000 }.Select(table.kiloFormat));
    }

    [Fact]
    public void RanksGetTheirEnglishSuffix()
    {
        var table = new MyGameManager();
        // 11, 12 and 13 take "th" even though they end in 1 to 3, and so does 112; 21 takes "st".
        Assert.Equal(new[] { "1st", "2nd", "3rd", "4th", "11th", "12th", "13th", "21st", "112th" },
            new[] { 1, 2, 3, 4, 11, 12, 13, 21, 112 }.Select(table.ordinal_suffix_of));
    }

    [Fact]
    public void BetHelpersMoveTheSliderAsTheTableRulesSay()
    {
        EngineHost.LoadScene("GamePlay_p");
        Player player = Object.FindObjectOfType<Player>();
        player.betSlider.maxValue = 5000;
        // With no last bet, multplyBy scales the slider itself: ×3 gives 3, then ×2 gives 6. With
        // a last bet of 40, ×3 gives 120 from that bet.
        GameState.lastBetAmount = 0;
        player.multplyBy(3);
        Assert.Equal(3, player.betSlider.value);
        player.multplyBy(2);
        Assert.Equal(6, player.betSlider.value);
        GameState.lastBetAmount = 40;
        player.multplyBy(3);
        Assert.Equal(120, player.betSlider.value);

        // With 1,000 personal chips, addBet raises the slider by 10 (120 to 130) and subtrectBet
        // lowers it by 10; with 99 chips, addBet leaves it at 120.
        GameState.personalChips = 1000;
        player.addBet();
        Assert.Equal(130, player.betSlider.value);
        player.subtrectBet();
        Assert.Equal(120, player.betSlider.value);
        GameState.personalChips = 99;
        player.addBet();
        Assert.Equal(120, player.betSlider.value);

        // With room type 1 and 1,001 total chips, half_Pot sets 500 and all_In sets 1,001, and
        // each sets its own room state name.
        GameState.currentRoomType = 1;
        AppSharedPreferences.setTotalChips(1001);
        player.half_Pot();
        Assert.Equal((500f, "halfpot"), (player.betSlider.value, GameState.currentRoomStats));
        player.all_In();
        Assert.Equal((1001f, "allin"), (player.betSlider.value, GameState.currentRoomStats));
    }
}
