// The star-map jobs (J30-J41, J50, J54) and the rules they rest on. Each boots the start menu,
// starts a run and opens the star-map page (StarMapHelpers.Boot), then clicks what the map draws.
using System.Linq;
using UnityEngine;
using Xunit;
using static StarMapHelpers;

public class StarMapJobTests
{
    [Fact]
    public void J30_TheMapIsGeneratedAheadAndDropsWhatFallsBehind()
    {
        using GameBoot game = Boot();
        CampaignLocation start = Run.currentLocation;
        Assert.IsType<StartCampaignLocation>(start);
        // Six columns from the start's, each with a location in every row of the view.
        for (int x = 1; x < 6; x++)
            Assert.NotNull(Run.getLocation(x, 1));
        Assert.Null(Run.getLocation(6, 1));
        Campaign.PartPlacementInfo progress = Run.getProgressPartInfo();
        Assert.Contains(progress.partItem, Content.ProgressParts[0]);

        Onward(game);
        Onward(game);

        int x0 = Run.currentLocation.x;
        Assert.True(x0 >= 3);
        Assert.NotNull(Run.getLocation(x0 + 4, 1));
        Assert.True(start == null, "the start, two columns behind, is dropped");
        Assert.Null(Run.getLocation(x0 - 2, 0));
    }

    [Fact]
    public void J31_AJumpToANeighbourBurnsAFuelAndADaysFood()
    {
        using GameBoot game = Boot(fuel: 3, food: 3);
        CampaignLocation target = AheadOf<LevelCampaignLocation>();

        TravelTo(game, target, "Jump");

        Assert.Equal(target, Run.currentLocation);
        Assert.Equal(StarMap.State.IDLE, Map.getState());
        Assert.Equal((2, 2, 1), (Count(Content.Fuel), Count(Content.Food), Run.days));
        Assert.Equal(1, Posted("Play_Starmap_Jump"));
    }

    [Fact]
    public void J32_RestingADayEatsAndHeals()
    {
        using GameBoot game = Boot(food: 2);
        Health.CurrentHealth = Health.MaxHealth - 100f;
        float before = Health.CurrentHealth;

        Assert.True(Click(game, "Rest"));
        Settle(game);

        Assert.Equal((1, 1), (Count(Content.Food), Run.days));
        Assert.Equal(before + Run.getHealthRecoveryPerDay(Health.MaxHealth, false), Health.CurrentHealth);
        // The rest day is a resting day: it is the one that plays the eating sound.
        Assert.Equal(1, Posted("Play_Eat"));
    }
}
