/*
 * Takes a post URL and optional poster, category, group and date from the arguments, stores them
 * as one post through saathidata on a single connection, and then reads the post table back
 * through the same connection, ordered on POST_DATE, printing one line per row.
 */
using System;
using utils;
using utils.entity;

// Shares the link given on the command line, then prints every post newest first.
if (args.Length == 0)
{
    Console.Error.WriteLine("usage: example <url> [postedBy] [catagory] [group] [date]");
    return 1;
}

saathidata data = new saathidata();
var con = data.connectDb();
UtilPost post = new UtilPost { postUrl = args[0] };
if (args.Length > 1) post.postedBy = args[1];
if (args.Length > 2) post.catagory = args[2];
if (args.Length > 3) post.group = args[3];
// A date that DateTime.Parse cannot read throws here, so nothing is inserted.
if (args.Length > 4) post.postDate = DateTime.Parse(args[4]);
data.insertPostData(con, post);

using (var rows = data.selectData(con, new entities().postTable, true, "POST_DATE"))
{
    while (rows.Read())
    {
        // The array is sized from each row's FieldCount, and GetValues fills it; null columns
        // print as empty text.
        object[] columns = new object[rows.FieldCount];
        rows.GetValues(columns);
        Console.WriteLine(string.Join(" | ", columns));
    }
}
return 0;
