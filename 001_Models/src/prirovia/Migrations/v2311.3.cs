using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace prirovia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(Models.MyContext))]
    [Migration("20230623165422_v2311")]
    public partial class v2311 : Migration
    {
    }
}
