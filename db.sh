#!/usr/bin/env bash
# 准备数据库: 安装并启动 MariaDB(代替 SQL Server), 建库建用户, 载入库与测试、示例所需的 .sql 文件
set -e
cd "$(dirname "$0")"
if ! command -v mariadbd >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  setsid mariadbd-safe >mariadb.log 2>&1 </dev/null &
  touch .mariadb-started
  for i in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS garrifen;
CREATE USER IF NOT EXISTS 'garrifen'@'localhost' IDENTIFIED BY 'garrifen';
GRANT ALL ON garrifen.* TO 'garrifen'@'localhost';"
shopt -s nullglob
for f in src/*.sql example/*.sql tests/*.sql; do mariadb garrifen <"$f"; done
