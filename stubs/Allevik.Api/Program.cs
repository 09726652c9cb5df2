// Stand-in for the school API, which is not in the tree and cannot be had.
var app = WebApplication.CreateBuilder(args).Build();
app.Run();

public partial class Program { }
