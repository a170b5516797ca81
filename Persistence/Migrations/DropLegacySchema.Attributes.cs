using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using prirovia.Models;
namespace Persistence.Migrations
{
    [DbContext(typeof(MyContext))]
    [Migration("20200508032712_v1911")]
    public partial class DropLegacySchema : Migration
    {
    }
}
