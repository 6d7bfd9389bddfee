/*
 * xUnit tests for saathidata. Each test opens its own connection with connectDb, inserts posts
 * with insertPostData and reads them back with selectData. The tests share one database and never
 * delete rows. Their checks therefore look for unique URLs, or compare positions, rather than
 * expecting an exact list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using utils;
using utils.entity;
using Xunit;

// Runs against the SQL Server stand-in: python3 stubs/sqlserver.py dotnet test tests
public class SaathiDataTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so this field is never shared between
    /// tests.
    /// </summary>
    readonly saathidata data = new saathidata();

    // Each post as "URL|POST_DATE|POSTED_BY|CATAGORY|GROUP_NAME", newest first.
    List<string> postsNewestFirst()
    {
        var posts = new List<string>();
        using (var con = data.connectDb())
        using (var rows = data.selectData(con, new entities().postTable, true, "POST_DATE"))
            while (rows.Read())
                posts.Add(string.Join("|", rows["POST_URL"], rows["POST_DATE"], rows["POSTED_BY"], rows["CATAGORY"], rows["GROUP_NAME"]));
        return posts;
    }

    int insert(UtilPost post)
    {
        // The tests expect this to return 1 for one inserted post.
        using (var con = data.connectDb()) return data.insertPostData(con, post);
    }

    [Fact]
    public void ConnectDbOpensTheConfiguredConnection()
    {
        using (var con = data.connectDb()) Assert.Equal(ConnectionState.Open, con.State);
    }

    [Fact]
    public void EachEntityNamesATable()
    {
        var names = new entities();
        using (var con = data.connectDb())
            foreach (var table in new[] { names.userTable, names.postTable, names.userCatagories })
                using (var rows = data.selectData(con, table, false, null)) Assert.Equal("ID", rows.GetName(0));
    }

    [Fact]
    public void InsertPostDataFillsDefaultsAndKeepsGivenValues()
    {
        Assert.Equal(1, insert(new UtilPost { postUrl = "u:empty" }));
        Assert.Equal(1, insert(new UtilPost { postUrl = "u:full", postedBy = "alice", catagory = "3", group = "friends", postDate = new DateTime(2025, 3, 4, 10, 30, 0) }));
        var posts = postsNewestFirst();
        // A post with only a URL must come back with today's date and "Guest", "0" and "xyz group"
        // in the last three fields. Only the date prefix is compared, because the time of day
        // varies.
        Assert.Contains(posts, post => post.StartsWith($"u:empty|{DateTime.Today:yyyy-MM-dd}T") && post.EndsWith("|Guest|0|xyz group"));
        Assert.Contains("u:full|2025-03-04T10:30:00|alice|3|friends", posts);
    }

    [Fact]
    public void SelectDataOrdersByDateNotByText()
    {
        // The dates are paired so that ordering by text would show up: a later year with an
        // earlier month, and one day split only by the hour.
        insert(new UtilPost { postUrl = "u:december", postDate = new DateTime(2025, 12, 1) });
        insert(new UtilPost { postUrl = "u:january", postDate = new DateTime(2026, 1, 5) });
        insert(new UtilPost { postUrl = "u:morning", postDate = new DateTime(2026, 2, 1, 8, 0, 0) });
        insert(new UtilPost { postUrl = "u:evening", postDate = new DateTime(2026, 2, 1, 20, 0, 0) });
        // The first field of each joined row is the URL.
        var urls = postsNewestFirst().ConvertAll(post => post.Split('|')[0]);
        Assert.True(urls.IndexOf("u:january") < urls.IndexOf("u:december"));
        Assert.True(urls.IndexOf("u:evening") < urls.IndexOf("u:morning"));
    }
}
