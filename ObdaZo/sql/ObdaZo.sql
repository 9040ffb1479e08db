create table ObdaZo
(
    Info int not null primary key,
    KeyValue nvarchar(100) not null
);
