/*
 * Runs the card against a simulated driver that PCIDASK_* environment variables configure, and
 * builds each card through ModuleTests.Factory from an AdlinkDask section that names the AI and AO
 * card counts. All tests sit in one class because xUnit runs the tests of one class one after
 * another, and each test's setenv replaces the environment that the one before it left.
 */
using System.Runtime.InteropServices;
using BRAVANIA.Motion.Abstractions;
using Xunit;

namespace Plugin.Motion.Adlink.Tests;

/// <summary>One class: the simulated chassis and its environment are process-wide.</summary>
public class CardTests
{
    // .NET's Environment.SetEnvironmentVariable does not reach the C library's environment on Linux.
    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    /// <summary>
    /// The $$ raw string keeps single braces literal, so only the {{ }} pairs take the counts.
    /// </summary>
    private static IMotionCard Card(int aiCards, int aoCards)
        => ModuleTests.Factory($$"""{ "AdlinkDask": { "AiCardCount": {{aiCards}}, "AoCardCount": {{aoCards}} } }""").CreateCard();

    [Fact]
    public void Card_opens_reads_writes_and_closes()
    {
        // Here three list entries match the two AI cards and one AO card that Card(2, 1) asks for.
        setenv("PCIDASK_CARDS", "24,24,1", 1);
        setenv("PCIDASK_AI_1", "0,4.75", 1);
        using var card = Card(2, 1);

        Assert.Equal(0, card.Initialize());
        // With 32 channels per AI card, channel 33 is the second channel of the second card, and
        // it reads the 4.75 that PCIDASK_AI_1 sets.
        Assert.Equal(0, card.GetAd(33, out var volts));
        Assert.Equal(4.75, volts);
        Assert.Equal(0, card.SetDa(3, 2.5));
        // The rejected 12 V write leaves the earlier 2.5 in place, as the read-back below shows.
        Assert.True(card.SetDa(3, 12) < 0);
        Assert.Equal(0, card.GetDa(3, out volts));
        Assert.Equal(2.5, volts);
        Assert.Equal(0, card.Close());
        Assert.False(card.IsInitialized);
        Assert.Equal(-1, card.GetAd(33, out _));
    }

    [Fact]
    public void Initialize_fails_on_a_card_not_installed_and_releases_the_cards_it_registered()
    {
        setenv("PCIDASK_CARDS", "24,24", 1);
        using var card = Card(2, 1);

        // With two entries in the list, the AO card is not installed.
        Assert.True(card.Initialize() < 0);
        Assert.False(card.IsInitialized);
        setenv("PCIDASK_CARDS", "24,24,1", 1);
        // The same card object initializes once the environment is complete, so the failed attempt
        // left no cards registered that would block a retry.
        Assert.Equal(0, card.Initialize());
    }

    [Fact]
    public void Channels_out_of_range_and_a_closed_card_answer_minus_one()
    {
        setenv("PCIDASK_CARDS", "24,1", 1);
        using var card = Card(1, 1);

        // Before Initialize, every channel call answers -1.
        Assert.Equal(-1, card.GetAd(0, out _));
        Assert.Equal(-1, card.SetDa(0, 1));
        Assert.Equal(-1, card.GetDa(0, out _));
        Assert.Equal(0, card.Initialize());
        // One AI card has channels 0 to 31, so 32 is past the end.
        Assert.Equal(-1, card.GetAd(32, out _));
        Assert.Equal(-1, card.GetAd(-1, out _));
        // Channel 8 is out of range for one AO card with the default per-card channel count.
        Assert.Equal(-1, card.SetDa(8, 1));
        Assert.Equal(-1, card.GetDa(8, out _));
    }
}
