using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SharedTests : GameTest
{
    /// <summary>A popup that counts the unlock events reaching it.</summary>
    class ProbePopUp : BasePopUp
    {
        public int unlocks;

        protected override void OnUnlockContents()
        {
            unlocks++;
        }
    }

    static string Scene => SceneManager.GetActiveScene().name;

    [Theory]
    [InlineData(BasePopUp.AnimType.Scale, false)]
    [InlineData(BasePopUp.AnimType.Scale, true)]
    [InlineData(BasePopUp.AnimType.TopToCenter, false)]
    public void PopupFadesInLoadsAnimatesThenTakesClicksAndCloses(BasePopUp.AnimType anim, bool fromCenter)
    {
        Game.Reset();
        Host.RegisterPrefab("Probe", () => Host.Build<ProbePopUp>(p =>
        {
            p.animType = anim;
            p.preLoadTextures = new[] { Game.Sprite("bg/popbg1.png"), Game.Sprite("bg/missing.png") };
            p.animDisables = new Graphic[] { Game.Child<Image>(p.container, "button") };
            p.container.localPosition = new Vector3(0, 100, 0);
        }).gameObject);
        Transform center = Game.Child<RectTransform>(Game.canvas, "center");
        center.localPosition = new Vector3(300, 300, 0);
        ProbePopUp popup = BasePopUp.Show<ProbePopUp>("Probe", fromCenter ? center : null);
        int closed = 0;
        popup.onCloseEvent.AddListener(() => closed++);
        Host.Run(0.45f);

        Assert.Equal(0.5f, popup.mask.color.a, 3);
        Assert.False(popup.animDisables[0].raycastTarget);
        Host.Run(0.6f);
        Assert.True(popup.loadedSprite.ContainsKey("bg/popbg1.png"));
        Assert.True(Game.Playing("pop_up_open"));
        if (fromCenter)
            Assert.InRange(popup.container.position.x, 1f, 299f);
        Assert.False(popup.animDisables[0].raycastTarget);
        Host.Run(0.8f);
        Assert.True(popup.animDisables[0].raycastTarget);
        Assert.True(new Vector3(0, anim == BasePopUp.AnimType.Scale ? 100 : 0, 0) == popup.container.localPosition);
        Assert.True(popup.container.localScale == Vector3.one);

        Messenger.Broadcast(GameManager.EVENT_UNLOCK_CONTENT);
        Assert.Equal(1, popup.unlocks);
        popup.Close();
        Host.Step();
        Assert.Equal(1, Game.Blocks);
        Host.Run(0.6f);
        Assert.True(Game.Playing("pop_up_close"));
        Host.Run(1f);
        Assert.Equal(0, Game.Blocks);
        Assert.Equal(1, closed);
        Assert.True(popup == null);
        Messenger.Broadcast(GameManager.EVENT_UNLOCK_CONTENT);
    }

    [Fact]
    public void ViewWithNothingToLoadIsPreloadedAtOnce()
    {
        Game.Reset();
        BaseView view = Host.Build<BaseView>();
        int preloaded = 0;
        view.OnPreloaded += () => preloaded++;
        view.StartPreLoad();
        Assert.Equal(1, preloaded);
        Assert.True(view.isPreloaded);
    }

    [Fact]
    public void BlockLayersComeOffNewestFirst()
    {
        Game.Reset();
        BlockLayer.Remove();
        BlockLayer.Show();
        BlockLayer.Show();
        BlockLayer[] layers = Host.Find<BlockLayer>();
        Assert.Equal(2, layers.Length);
        BlockLayer.Remove(1f);
        Host.Run(0.5f);
        Assert.Equal(1, Game.Blocks);
        Assert.Equal(2, Host.Find<BlockLayer>().Length);
        Host.Run(0.6f);
        Assert.True(layers[1] == null && layers[0] != null);
        BlockLayer.Remove();
        Host.Step();
        Assert.Empty(Host.Find<BlockLayer>());
    }
}
