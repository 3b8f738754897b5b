// Stand-in for the game's data class DateFile: the members that src/ calls, answering from tables
// that DateFile.Load fills from a plain-text save, one row a line: table name, id, key=value pairs.
// "mianActorId <id>" names the main actor, and lines starting with # are comments.
// Actor rows (table actorsDate) hold 0 name, 1 the name the actor goes by when it differs,
// 11 age, 14 gender, 19 gang, 20 rank, 26 dead when not 0, 303 亲父母, 304 义父母, 309 配偶 and
// 310 children as ids split by '|', and 601 and 602 the blood father and mother. Other tables:
// actorAtPlace (0 part, 1 place), gangDate (0 name), presetGangGroupDateValue (1 gang, 2 rank,
// 1001 to 1003 titles), partWorldMapDate (0 name), newMapDate.<part> (a place's names), massageDate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class DateFile
{
    public static DateFile instance;
    public int mianActorId;
    public Dictionary<int, Dictionary<int, string>> actorsDate, presetGangGroupDateValue, partWorldMapDate, massageDate;
    private Dictionary<string, Dictionary<int, Dictionary<int, string>>> tables = new Dictionary<string, Dictionary<int, Dictionary<int, string>>>();

    /// <summary>
    /// Loads a save into instance, as the game does when the player opens one.
    /// </summary>
    public static void Load(string path)
    {
        instance = new DateFile();
        foreach (var line in File.ReadAllLines(path))
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            if (words[0] == "mianActorId")
                instance.mianActorId = int.Parse(words[1]);
            else
                instance.Table(words[0])[int.Parse(words[1])] = words.Skip(2).Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(p => int.Parse(p[0]), p => p[1]);
        }
        instance.actorsDate = instance.Table("actorsDate");
        instance.presetGangGroupDateValue = instance.Table("presetGangGroupDateValue");
        instance.partWorldMapDate = instance.Table("partWorldMapDate");
        instance.massageDate = instance.Table("massageDate");
    }

    private Dictionary<int, Dictionary<int, string>> Table(string name)
    {
        if (!tables.ContainsKey(name))
            tables[name] = new Dictionary<int, Dictionary<int, string>>();
        return tables[name];
    }

    private string Date(string table, int id, int key, string missing)
    {
        Dictionary<int, string> row;
        string value;
        return Table(table).TryGetValue(id, out row) && row.TryGetValue(key, out value) ? value : missing;
    }

    /// <summary>
    /// A field that the actor's row lacks reads "0".
    /// </summary>
    public string GetActorDate(int id, int key)
    {
        return Date("actorsDate", id, key, "0");
    }

    /// <summary>
    /// The real or base name is field 0; otherwise field 1, the name the actor goes by, when set.
    /// </summary>
    public string GetActorName(int id, bool realName = false, bool baseName = false)
    {
        var name = Date("actorsDate", id, 0, "");
        return realName || baseName ? name : Date("actorsDate", id, 1, name);
    }

    /// <summary>
    /// The ids of one social list; dead actors are left out unless withDead is set.
    /// </summary>
    public List<int> GetActorSocial(int id, int key, bool withDead = false)
    {
        return Date("actorsDate", id, key, "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(int.Parse).Where(a => withDead || GetActorDate(a, 26) == "0").ToList();
    }

    /// <summary>
    /// 601 and 602 are the blood father and mother, -1 when unknown.
    /// </summary>
    public int GetLifeDate(int id, int key)
    {
        return int.Parse(Date("actorsDate", id, key, "-1"));
    }

    public int[] GetActorAtPlace(int id)
    {
        return new[] { int.Parse(Date("actorAtPlace", id, 0, "0")), int.Parse(Date("actorAtPlace", id, 1, "0")) };
    }

    public string GetNewMapDate(int partId, int placeId, int key)
    {
        return Date("newMapDate." + partId, placeId, key, "");
    }

    public string GetGangDate(int gangId, int key)
    {
        return Date("gangDate", gangId, key, "");
    }

    /// <summary>
    /// The presetGangGroupDateValue row of a gang and rank; the sign of the rank is dropped.
    /// </summary>
    public int GetGangValueId(int gangId, int gangClass)
    {
        return presetGangGroupDateValue.First(p => p.Value[1] == gangId.ToString() && p.Value[2] == Math.Abs(gangClass).ToString()).Key;
    }
}
