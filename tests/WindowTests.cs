/*
 * Runs the window's searches against the sample save by typing into its text fields and clicking
 * buttons by their words, then checks the tree rows, the log lines and the drawn controls. Field 1
 * takes an actor id and field 2 a name. Each Open starts a fresh scene and opens the window with
 * Ctrl and F.
 */
using TaiWuFamily;
using UnityEngine;

public class WindowTests
{
    static UI Open(bool save = true)
    {
        var ui = Host.Load(save);
        Host.Press(KeyCode.F);
        return ui;
    }

    /// <summary>
    /// A tree's rows as ids, ^ over a first child, - for a connector and . for padding.
    /// </summary>
    static string Rows(UI ui) => string.Join(";", ui.TreeList.Select(row => string.Join(",", row.Select(c =>
        c.id > 0 ? (c.fchild ? "^" : "") + c.id : c.str == " " ? "." : "-"))));

    [Fact]
    public void Dragging_with_LeftControl_held_moves_the_window()
    {
        Open();
        // The header comes from the repaint pass, which has no drag, so it shows where the input
        // pass left the window; without Ctrl the same drag leaves the window where it is.
        Assert.Equal("== window 977 at (40, 50) ==", Host.Frame(f => { f.Held.Add(KeyCode.LeftControl); f.Drag = new Vector2(30, 40); })[0]);
        Assert.Equal("== window 977 at (40, 50) ==", Host.Frame(f => f.Drag = new Vector2(30, 40))[0]);
    }

    [Fact]
    public void Family_tree_expands_from_the_actor_or_a_parent_with_or_without_adopted_children()
    {
        var ui = Open();
        Host.Type(1, "1");
        var drawn = Host.Click("查询家谱");
        Assert.Equal(new[] { "正在展开家谱...", "展开完毕" }, ui.LoggerTxt);
        // Rows are split on semicolons: actor 1 alone, then 3, 4 and 5 with connectors between
        // them, then 6 and 8.
        Assert.Equal("1;^3,-,4,-,5;^6,-,8", Rows(ui));
        Assert.Contains(drawn, l => l.StartsWith("[<color=#E4504DFF>▲</color> <color=#E3C66DFF><b>林泉</b></color> <b><color=#8FBAE7FF>♂</color></b>]"));
        Assert.Contains(drawn, l => l.Contains("<color=#6DB75FFF><b>林松</b></color>") && l.Contains("[<color=#E3C66DFF>■</color> <size=10>韩石</size> "));
        // Of the last six drawn lines, the three at even places, trimmed, are an empty line and
        // two ┃ lines.
        Assert.Equal(new[] { "", "┃", "┃" }, drawn[^6..].Where((line, i) => i % 2 == 0).Select(line => line.TrimEnd()));

        // The paternal choice roots the tree at 10, the father in the detail test below, with 1
        // and 12 in the next row.
        Host.Click("父系");
        Host.Click("查询家谱");
        Assert.Equal("正在展开父系家谱...", ui.LoggerTxt[0]);
        Assert.Equal("10;^1,-,12;^3,-,4,-,5;^6,-,8", Rows(ui));

        Host.Click("母系");
        // This click turns adopted children off, so 5, adopted by 1 in the detail test, drops out.
        Host.Click("包含义子");
        Host.Click("查询家谱");
        Assert.Equal("正在展开母系家谱...", ui.LoggerTxt[0]);
        Assert.Equal("11;^1,-,12;^3,-,4;^6,-,8", Rows(ui));
    }

    [Fact]
    public void Searches_report_a_missing_save_an_unknown_id_and_an_empty_name()
    {
        var ui = Open(save: false);
        Host.Click("查询家谱");
        Host.Click("查询全局家谱");
        Host.Click("寻找人物");
        Assert.Equal(Enumerable.Repeat("尚未载入存档", 3), ui.LoggerTxt);

        ui = Open();
        // Field 2 stays empty, and the name search then finds nobody.
        Host.Type(1, "99");
        Host.Click("查询家谱");
        Host.Click("查询全局家谱");
        Host.Click("寻找人物");
        Assert.Equal(new[] { "该ID不存在于数据当中", "该ID不存在于数据当中", "找到符合资格人数: 0" }, ui.LoggerTxt);
    }

    [Fact]
    public void Global_search_lists_each_family_holding_the_id_and_its_buttons_stay_after_one_expands()
    {
        var ui = Open();
        Host.Type(1, "3");
        // Id 3 lies in three families, one button each; clicking one expands that family and keeps
        // the row of buttons.
        Assert.Contains("[林山谱] [周雪谱] [苏云谱]", Host.Click("查询全局家谱"));
        Assert.Equal("已找到相关家谱数: 3", ui.LoggerTxt.Last());

        Assert.Contains("[林山谱] [周雪谱] [苏云谱]", Host.Click("苏云谱"));
        Assert.Equal(new[] { "正在展开:苏云谱 ...", "展开完毕" }, ui.LoggerTxt);
        Assert.Equal(11, ui.TreeList[0][0].id);
    }

    [Fact]
    public void Find_by_name_logs_the_count_and_one_line_a_match_under_any_of_its_names()
    {
        var ui = Open();
        Host.Type(2, "林");
        Host.Click("寻找人物");
        Assert.Equal("找到符合资格人数: 7", ui.LoggerTxt[0]);
        // One count line plus one line per match.
        Assert.Equal(8, ui.LoggerTxt.Count);

        Host.Type(2, "雪娘");
        Host.Click("寻找人物");
        // The log keeps growing across searches, so the second count sits at index 8. 雪娘 is the
        // name actor 2 goes by, shown after its real name.
        Assert.Equal("找到符合资格人数: 1", ui.LoggerTxt[8]);
        Assert.StartsWith("ID: 2  姓名: 周雪(雪娘)  年龄: 33  从属: 太吾村  身份: 村主之妻", ui.LoggerTxt[9]);
    }

    [Fact]
    public void Clicking_an_actor_logs_its_details_and_only_the_relations_it_has()
    {
        var ui = Open();
        Host.Type(1, "1");
        Host.Click("父系");
        Host.Click("查询家谱");
        Host.Click("林山");
        Host.Click("林泉");
        Host.Click("韩石");
        // Skip(2) passes over the two expand lines. -1 marks an unknown blood parent, and only the
        // relation lists an actor has appear.
        Assert.Equal(new[] {
            "ID: 10  姓名: 林山  享年: 62  从属: 太吾村  身份: 村民    葬于东原-清溪后山\n血缘: (-1) , (-1) \n配偶: 苏云(11) ",
            "ID: 1  姓名: 林泉  年龄: 35  从属: 太吾村  身份: 村主    现居东原-清溪太吾村\n血缘: 林山(10) , 苏云(11) \n亲父母: 林山(10) , 苏云(11) \n配偶: 雪娘(2) ",
            "ID: 5  姓名: 韩石  年龄: 12  从属: 太吾村  身份: 村民    现居东原-清溪太吾村\n血缘: (-1) , (-1) \n义父母: 林泉(1) " },
            ui.LoggerTxt.Skip(2));
    }

    [Fact]
    public void Clear_log_keeps_the_tree_and_reset_clears_tree_log_families_and_cache()
    {
        var ui = Open();
        Host.Type(1, "3");
        Host.Click("查询全局家谱");
        Host.Click("周雪谱");
        Host.Click("清空日志");
        Assert.Empty(ui.LoggerTxt);
        Assert.NotEmpty(ui.TreeList);

        Assert.DoesNotContain("[林山谱] [周雪谱] [苏云谱]", Host.Click("↺"));
        Assert.Empty(ui.TreeList);
        Assert.Empty(ui.FilterFamily);
        Assert.Empty(ui.FamilyList);
    }
}
