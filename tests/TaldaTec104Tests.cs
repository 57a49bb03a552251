using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanmeTia.TaldaTec.For2ch;
using LanmeTia.TaldaTec.Forms;
using LanmeTia.TaldaTec.Images;
using Xunit;

/// <summary>TaldaTec alpha ver0.104, through its FormMain as the program joins it.</summary>
public class TaldaTec104Tests : FormTest
{
	private FormMain Start()
	{
		FormMain form = new FormMain();
		form.Show();
		Application.DoEvents();
		return form;
	}

	private static string[] Urls(ThumbViewer viewer)
	{
		return viewer.getWebImage().Select(image => image.imageUrl).ToArray();
	}

	private static StatusBar.StatusBarPanelCollection Status(ThumbViewer viewer)
	{
		return Find<StatusBar>(viewer, "statusBar").Panels;
	}

	private static WebImage Shown(ThumbViewer viewer, string url)
	{
		WebImage image = new WebImage(url);
		image.image = Picture();
		viewer.Add(image);
		return image;
	}

	[Fact]
	public void ThreadListShowsTheBoardsThreadsWhoseKeyStartsWith1()
	{
		board.Thread("1165000002", "二番目のスレ", "b");
		board.Thread("1165000001", "一番目のスレ", "a", "a2");
		board.Thread("9240000000", "過去ログ", "c");
		ThreadList list = new ThreadList(new ThumbViewer());

		DataTable table = ((DataSet)Find<DataGrid>(list, "dataGridThreadList").DataSource).Tables["ThreadList"];
		Assert.Equal(new[] {"0001|1165000001|一番目のスレ (2)", "0002|1165000002|二番目のスレ (1)"},
			table.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)));

		using(new Board())
			Assert.Empty(list.getThreadList(Board.BoardUrl + "subback.html"));
		board.Stop();
		Assert.Empty(list.getThreadList(Board.BoardUrl + "subback.html"));
		list.Dispose();
	}

	[Fact]
	public void OpeningAThreadShowsEachPictureOnceAndSkipsBrokenLinks()
	{
		string p1 = board.Picture("http://images.example.com/p1.jpg");
		string p2 = board.Picture("http://images.example.com/p2.png");
		string p3 = board.Picture("http://uploader.example.net/p3.gif");
		string missing = "http://uploader.example.net/missing.jpg";
		string dat = board.Thread("1165000001", "スレ", p1, p2.Substring(1), p3 + " <br> " + p1, missing);
		FormMain form = Start();
		ThumbViewer viewer = form.getThumbViewerControlInstance();

		viewer.startDownload(dat, "スレ");
		WaitFor(() => !Working(form), "the downloads");

		Assert.Equal(new[] {p1, p2, p3}, Urls(viewer).OrderBy(url => url));
		Assert.All(new[] {p1, p2, p3, missing}, url => Assert.Equal(1, board.Requests(url)));
		Assert.Equal("4/4", Status(viewer)[Status(viewer).Count - 1].Text);
		Assert.Equal(dat, viewer.getHtmlUrl());
	}

	[Fact]
	public void NextShowsTheRestOfALongThreadWithoutRepeats()
	{
		string[] pictures = Enumerable.Range(1, 35).Select(i => board.Picture(string.Format("http://images.example.com/b{0:00}.jpg", i), 20, 20)).ToArray();
		string dat = board.Thread("1165000002", "35枚", pictures);
		FormMain form = Start();
		ThumbViewer viewer = form.getThumbViewerControlInstance();
		Button next = Find<Button>(form, "buttonShowNext");

		viewer.startDownload(dat, "35枚");
		WaitFor(() => !Working(form), "the first batch");
		string[] first = Urls(viewer);
		// A batch of 30 ends when a thread finds it full; the other thread's picture may be in flight.
		Assert.InRange(first.Length, 29, 30);
		Assert.True(next.Visible);

		next.PerformClick();
		WaitFor(() => !Working(form), "the next batch");
		Assert.False(next.Visible);
		Assert.Equal(pictures, first.Concat(Urls(viewer)).OrderBy(url => url));
		Assert.All(pictures, url => Assert.Equal(1, board.Requests(url)));
		Assert.Equal("35/35", Status(viewer)[Status(viewer).Count - 1].Text);
	}

	[Fact]
	public void SavingWritesTheMarkedPicturesAsJpegIntoADayOrMonthFolder()
	{
		string root = Path.Combine(workDir, "saved");
		Settings(root, 0);
		FormMain form = Start();
		ThumbViewer viewer = form.getThumbViewerControlInstance();
		WebImage a = Shown(viewer, "http://images.example.com/a.png");
		Shown(viewer, "http://images.example.com/b.png");
		WebImage c = Shown(viewer, "http://images.example.com/c.gif?x=1");
		a.toggleSavePic();
		c.toggleSavePic();

		form.saveImages();
		string day = Path.Combine(root, DateTime.Now.ToString("yyyyMMdd"));
		string[] files = Directory.GetFiles(day).OrderBy(f => f).ToArray();
		Assert.Equal(new[] {"a.png", "c.gifx=1"}, files.Select(Path.GetFileName));
		Assert.All(files, f => Assert.Equal(new byte[] {0xFF, 0xD8}, File.ReadAllBytes(f).Take(2)));
		Assert.True(a.bSaveComp && c.bSaveComp);
		Assert.Empty(viewer.getSaveImages());
		Assert.Equal("Save 2 image(s) to " + day, Status(viewer)[0].Text);
		form.Dispose();

		Settings("", 1);
		form = Start();
		viewer = form.getThumbViewerControlInstance();
		Shown(viewer, "http://images.example.com/d.jpg").toggleSavePic();
		form.saveImages();
		Assert.True(File.Exists(Path.Combine(workDir, "img", DateTime.Now.ToString("yyyyMM"), "d.jpg")));
	}
}
