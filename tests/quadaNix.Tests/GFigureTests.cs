/*
 * Exercises the editor's undo and redo stack, the shared style library and the DSP module
 * parameters. ActionManager is driven with CallAction and SetPropertyAction to show that recording
 * runs an action at once, that undo and redo walk the history in order, and that a new edit cuts
 * off the redo steps. The style tests go through the single ControlStyleSelecteManager instance.
 * The DSP tests check which module types get a model and how linked mixer gains move together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using quadaNix.GFigure;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using Xunit;

namespace quadaNix.Tests
{
    public class GFigureTests
    {
        private class Box
        {
            public string Text { get; set; }
        }

        [Fact]
        public void UndoRedoStack_TakesBackAndRedoesInOrder()
        {
            var manager = new ActionManager();
            var log = new List<string>();
            manager.RecordAction(new CallAction(() => log.Add("a"), () => log.Remove("a")));
            manager.RecordAction(new CallAction(() => log.Add("b"), () => log.Remove("b")));
            // RecordAction runs the action right away, so both entries are in the log before any
            // undo.
            Assert.Equal(new[] { "a", "b" }, log);

            // Undo takes back only the last action, which leaves one step to undo and one to redo.
            manager.Undo();
            Assert.Equal(new[] { "a" }, log);
            Assert.True(manager.CanUndo);
            Assert.True(manager.CanRedo);

            manager.Redo();
            Assert.Equal(new[] { "a", "b" }, log);
            Assert.False(manager.CanRedo);
        }

        [Fact]
        public void NewEdit_DropsTheRedoSteps()
        {
            var manager = new ActionManager();
            int value = 0;
            manager.RecordAction(new CallAction(() => value = 1, () => value = 0));
            manager.Undo();
            // Recording after an undo drops the undone step, so the Redo below does nothing and
            // value stays 2.
            manager.RecordAction(new CallAction(() => value = 2, () => value = 0));
            Assert.False(manager.CanRedo);
            manager.Redo();
            Assert.Equal(2, value);
        }

        [Fact]
        public void Clear_ForgetsHistoryKeepsValuesAndIsNoEdit()
        {
            var manager = new ActionManager();
            int value = 0;
            int edits = 0;
            EventHandler counter = (s, e) => edits++;
            // ValueChangedEvent is static, so the handler is removed in finally to keep it from
            // counting edits made by other tests.
            PresetEditor.ValueChangedEvent += counter;
            try
            {
                manager.RecordAction(new CallAction(() => value = 5, () => value = 0));
                manager.Undo();
                manager.Redo();
                manager.Clear();
            }
            finally
            {
                PresetEditor.ValueChangedEvent -= counter;
            }
            // Record, undo and redo each raise the event once, which gives 3; Clear raises none.
            Assert.Equal(3, edits);
            Assert.False(manager.CanUndo);
            Assert.False(manager.CanRedo);
            // With the history gone, Undo changes nothing, and the 5 set by the redo stays.
            manager.Undo();
            Assert.Equal(5, value);
        }

        [Fact]
        public void PropertyEdit_RestoresEachTargetsOwnValue()
        {
            var first = new Box { Text = "one" };
            var second = new Box { Text = "two" };
            var manager = new ActionManager();
            // One recorded edit sets the same property on both targets.
            manager.RecordAction(new SetPropertyAction(new object[] { first, second }, "Text", "same"));
            Assert.Equal("same", first.Text);
            Assert.Equal("same", second.Text);
            // Undo gives each target back the value it had before, "one" and "two", not a shared
            // value.
            manager.Undo();
            Assert.Equal("one", first.Text);
            Assert.Equal("two", second.Text);
        }

        [Fact]
        public void StyleLibrary_FileRoundTripAndOverride()
        {
            // The library is one shared instance, so a unique type name keeps these styles apart
            // from other tests.
            string type = "Styles." + Guid.NewGuid().ToString("N");
            string path = Path.GetTempFileName();
            try
            {
                var library = ControlStyleSelecteManager.Instance;
                var blue = new ControlStyle { StyleName = "Blue" };
                blue.Values["BgColor"] = "#FF0000FF";
                library.GetStyles(type).Add(blue);
                library.SaveStyleFile(path);

                // Changed in memory, then read back: the saved style of the same name wins and the
                // style only in memory stays.
                blue.Values["BgColor"] = "#FFFFFFFF";
                library.GetStyles(type).Add(new ControlStyle { StyleName = "Red" });
                library.openJsonFile(path);

                List<ControlStyle> styles = library.GetStyles(type);
                // Reading the file merges by name: there are still two styles, Blue has the colour
                // that was saved, and Red is kept from memory.
                Assert.Equal(2, styles.Count);
                Assert.Equal("#FF0000FF", styles.Find(s => s.StyleName == "Blue").Values["BgColor"]);
                Assert.NotNull(styles.Find(s => s.StyleName == "Red"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void StyleLibrary_MissingFileChangesNothing()
        {
            string type = "Styles." + Guid.NewGuid().ToString("N");
            var library = ControlStyleSelecteManager.Instance;
            library.GetStyles(type).Add(new ControlStyle { StyleName = "Kept" });
            // A path with a fresh name doesn't exist. Reading it throws nothing and leaves the one
            // style in place.
            library.openJsonFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json"));
            Assert.Single(library.GetStyles(type));
        }

        [Fact]
        public void ModuleParams_OnlyMixerAndRouterHaveModels()
        {
            var param = new DSPModuleParam();
            Assert.IsType<MainMixer>(param.InitParam(Enum_DSPModuleType.Mixer, "m1", 0, "0"));
            Assert.IsType<Router>(param.InitParam(Enum_DSPModuleType.Router, "r1", 0, "0"));
            Assert.Null(param.InitParam(Enum_DSPModuleType.none, "x1", 0, "1"));
            // Only the two types that got a model are stored, under the names given; the none type
            // adds no entry.
            Assert.Equal(new[] { "m1", "r1" }, new List<string>(param.DicDSPParams.Keys));
        }

        [Fact]
        public void MixerGains_LinkedColumnFollowsUntilUnlinked()
        {
            var param = new DSPModuleParam();
            var mixer = (MainMixer)param.InitParam(Enum_DSPModuleType.Mixer, "m1", 0, "0");
            param.InitNotifyValue();
            mixer.ToggleColumn(2, true);

            // Column 2 is linked, so setting row 5 carries the value to the other rows of that
            // column, checked here at rows 0 and 64. Column 3 keeps its 0.
            mixer.InputGain[2, 5].Value = -6f;
            Assert.Equal(-6f, mixer.InputGain[2, 0].Value);
            Assert.Equal(-6f, mixer.InputGain[2, 64].Value);
            Assert.Equal(0f, mixer.InputGain[3, 5].Value);

            // After unlinking, a change stays in its own cell, so [2,0] keeps the -6 from before.
            mixer.ToggleAll(false);
            mixer.InputGain[2, 5].Value = -12f;
            Assert.Equal(-6f, mixer.InputGain[2, 0].Value);

            // resetAllGainsValue puts the gains back to 0. That covers both the cell set last and
            // the one that kept the earlier linked value.
            mixer.resetAllGainsValue();
            Assert.Equal(0f, mixer.InputGain[2, 5].Value);
            Assert.Equal(0f, mixer.InputGain[2, 0].Value);
        }
    }
}
