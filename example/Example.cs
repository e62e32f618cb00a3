/*
 * Seeds three books into an in-memory SQLite database and prints the results of query-object,
 * predicate, id and first-match reads, both through a repository and directly on the context, each
 * mapped to BookDto. The same TitleQuery serves reads 1 and 2.
 */
#:project ../src/Melrinix.X.Common/Melrinix.X.Common.AutoMapperAdapter
#:package Microsoft.EntityFrameworkCore.Sqlite@10.0.15
#:property PublishAot=false

using AutoMapper;
using Melrinix.X.Common.AutoMapperAdapter;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Repositories;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

// An in-memory SQLite database lives only while its connection stays open, so the connection is
// opened here and reused for schema creation and every later query.
var connection = new SqliteConnection("DataSource=:memory:");
connection.Open();
var db = new ShopDbContext(new DbContextOptionsBuilder().UseSqlite(connection).Options);
db.Database.EnsureCreated();
db.AddRange(new Book { Title = "Dune" }, new Book { Title = "Emma" }, new Book { Title = "Ulysses" });
db.SaveChanges();

var mapper = new MapperConfiguration(c => c.CreateMap<Book, BookDto>()).CreateMapper();
var repository = new RRepository<Book>(db);
// With titles sorted Ulysses, Emma, Dune, skipping one and taking one leaves Emma.
var query = new TitleQuery { Skip = 1, Take = 1 };

Show("1. repository query", await repository.GetAsync<Book, TitleQuery, BookDto>(query, mapper));
Show("2. context query", await db.GetAsync<Book, BookDto>(query, mapper));
Show("3. context predicate", await db.GetAsync<Book, BookDto>(b => b.Id > 1, mapper));
Show("4. find Dune", await repository.FindAsync<Book, BookDto>(b => b.Title == "Dune", mapper));
Show("5. find id 3", await db.FindAsync<Book, int, BookDto>(3, mapper));

// BookDto is a record, so each element prints its Title through the record's generated ToString.
static void Show(string job, params object?[] results) => Console.WriteLine($"{job}: {string.Join(", ", results)}");

public class Book : IEntity<int>
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
}

public record BookDto
{
    public string Title { get; set; } = "";
}

public class ShopDbContext(DbContextOptions options) : XDbContext(options)
{
    /// <summary>
    /// Exposing Books puts Book into the model, which is why EnsureCreated creates its table.
    /// </summary>
    public DbSet<Book> Books => Set<Book>();
}

public class TitleQuery : GetQuery<Book>
{
    /// <summary>
    /// Only the sort is overridden; filtering stays the base pass-through.
    /// </summary>
    public override IQueryable<Book> GetSorted(IQueryable<Book> queryable) => queryable.OrderByDescending(b => b.Title);
}
